/*
 * Declares the download pipeline. A factory binds a Downloader to one listener, and the downloader
 * starts a cancelable task per source URL. The listener then receives progress, resume, failure
 * and completion callbacks, the last carrying a DownloadedFile that can be moved to its final URL.
 */
namespace com.quadazo.apptoolkit.shared.download
{
    public interface DownloadListener
    {
        void downloadTaskFailed(DownloadTask task, java.lang.Exception error);
        void downloadTaskCompleted(DownloadTask task, DownloadedFile file);
        void downloadTaskWroteData(DownloadTask task, long bytesWritten, long totalBytesWritten, long totalBytesExpected);
        void downloadTaskResumed(DownloadTask task, long fileOffset, long totalBytesExpected);
    }

    public interface DownloadTask : com.quadazo.apptoolkit.shared.util.Cancelable
    {
        string getSourceUrl();
        void shutdown();
    }

    public interface DownloadedFile
    {
        void moveToFinalUrl(string url);
    }

    public interface Downloader
    {
        DownloadTask startDownloadTask(string url);
        bool isPersistent();
    }

    public interface DownloaderFactory
    {
        Downloader newDownloader(DownloadListener listener);
    }
}
