/*
 * Declares an HTTP client that starts a cancelable request with a header map, and a retry policy
 * tracking the current timeout and retry count.
 */
namespace com.quadazo.apptoolkit.shared.http.client
{
    public interface HttpClient
    {
        com.quadazo.apptoolkit.shared.util.Cancelable performRequest(Request request, java.util.Map headers);
    }

    public interface RetryPolicy
    {
        int getCurrentTimeout();
        int getCurrentRetryCount();
        void retry(HttpClientError error);
    }
}
