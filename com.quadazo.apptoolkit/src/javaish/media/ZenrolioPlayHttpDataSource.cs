/*
 * Declares the contract for an HTTP byte source used by media playback, which connects to a URI
 * with headers and a starting offset and reads ranges by offset, and a factory that builds one
 * from a URI and flags.
 */
namespace com.quadazo.apptoolkit.javaish.media
{
    public interface ZenrolioPlayHttpDataSource
    {
        int connect(string uri, string[] headerNames, string[] headerValues, long offset);
        void disconnect();
        int initCheck();
        long readAt(long offset, byte[] buffer, long size);
        long getSize();
        string getUri();
        string getMIMEType();
        int reconnectAtOffset(long offset);
    }

    public interface ZenrolioPlayHttpDataSourceFactory
    {
        ZenrolioPlayHttpDataSource newHttpDataSource(string uri, int flags);
    }
}
