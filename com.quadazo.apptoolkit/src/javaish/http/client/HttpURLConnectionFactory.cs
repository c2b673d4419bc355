/*
 * Declares a single-method factory that opens an HTTP connection for a given URL.
 */
namespace com.quadazo.apptoolkit.javaish.http.client
{
    public interface HttpURLConnectionFactory
    {
        java.net.HttpURLConnection openConnection(java.net.URL url);
    }
}
