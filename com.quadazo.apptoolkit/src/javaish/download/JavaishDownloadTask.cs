/*
 * Downloads a URL to a file on a thread of its own, going on from whatever bytes the file already
 * holds. start creates the thread, and run posts progress, resume, completion or failure to the
 * main-thread executor as Report objects. Setting the volatile mStopped flag through cancel or
 * shutdown ends the read loop. The flag is checked when a report is posted and again when it runs,
 * so the listener gets no call once a stop has taken effect.
 */
using com.quadazo.apptoolkit.shared.download;

namespace com.quadazo.apptoolkit.javaish.download
{
    /// <summary>
    /// Downloads one URL into a local file on a thread of its own. A file left by an earlier run is
    /// continued with a Range request. The listener is called on the main-thread executor, and not
    /// at all once the task is canceled or shut down.
    /// </summary>
    public sealed class JavaishDownloadTask : global::java.lang.Object, DownloadTask, global::java.lang.Runnable
    {
        private readonly string mUrl;
        private readonly global::java.io.File mLocalFile;
        private readonly global::java.util.concurrent.Executor mMainThreadExecutor;
        private readonly DownloadListener mListener;
        /// <summary>
        /// Set from any thread and read by both the download thread and the reports on the main
        /// thread, hence volatile.
        /// </summary>
        private volatile bool mStopped;

        public JavaishDownloadTask(string url, global::java.io.File localFile, global::java.util.concurrent.Executor mainThreadExecutor, DownloadListener listener)
        {
            this.mUrl = url;
            this.mLocalFile = localFile;
            this.mMainThreadExecutor = mainThreadExecutor;
            this.mListener = listener;
        }

        public void start()
        {
            // Each call starts a new thread, with the task itself as the Runnable.
            new global::java.lang.Thread(this).start();
        }

        public string getSourceUrl()
        {
            return this.mUrl;
        }

        /// <summary>
        /// The partial file stays, so a later download of the same URL continues it.
        /// </summary>
        public void cancel()
        {
            this.mStopped = true;
        }

        public void shutdown()
        {
            // Same effect as cancel: the loop stops and reports still pending are dropped.
            this.mStopped = true;
        }

        public void run()
        {
            global::java.net.HttpURLConnection connection = null;
            global::java.io.OutputStream output = null;
            try
            {
                // A file that does not exist has length 0, so a fresh download sends no Range
                // header.
                long offset = this.mLocalFile.length();
                connection = (global::java.net.HttpURLConnection)new global::java.net.URL(this.mUrl).openConnection();
                if (offset > 0)
                {
                    // With 1000 bytes on disk the header is bytes=1000-.
                    connection.setRequestProperty("Range", "bytes=" + offset + "-");
                }
                int code = connection.getResponseCode();
                // 416 means the partial file already holds the whole content.
                if (offset > 0 && code == 416)
                {
                    // Completion carries no counts; the listener gets the file itself.
                    this.post(new Report(this, Report.COMPLETED, 0, 0, -1, null));
                    return;
                }
                if (code != 200 && code != 206)
                {
                    // The exception goes to the catch below, which posts FAILED.
                    throw new global::java.io.IOException("HTTP status " + code + " for " + this.mUrl);
                }
                // A 200 reply to a Range request is the whole content, so the file starts over.
                if (code == 200)
                {
                    offset = 0;
                }
                // expected is the full size: the offset plus the remaining length, or -1 when the
                // server sends no length. With 1000 bytes held and 500 more sent, expected is
                // 1500.
                long length = connection.getContentLength();
                long expected = length < 0 ? -1 : offset + length;
                global::java.io.InputStream input = connection.getInputStream();
                // Appends when resuming; otherwise the file is truncated and written from the
                // start.
                output = new global::java.io.FileOutputStream(this.mLocalFile, offset > 0);
                if (offset > 0)
                {
                    this.post(new Report(this, Report.RESUMED, 0, offset, expected, null));
                }
                byte[] buffer = new byte[65536];
                long total = offset;
                int n;
                // The stop flag is checked before each read, so a cancel ends the download after
                // at most one more buffer.
                while (!this.mStopped && (n = input.read(buffer)) != -1)
                {
                    output.write(buffer, 0, n);
                    total += n;
                    // One progress report per read, with the size of that read and the running
                    // total.
                    this.post(new Report(this, Report.WROTE_DATA, n, total, expected, null));
                }
                // The file is closed before COMPLETED is posted; if a stop ended the loop early,
                // post drops that report.
                output.close();
                input.close();
                this.post(new Report(this, Report.COMPLETED, 0, 0, -1, null));
            }
            catch (global::java.lang.Exception e)
            {
                this.post(new Report(this, Report.FAILED, 0, 0, -1, e));
            }
            finally
            {
                // Closes the file on the failure path as well; an IOException while closing is
                // ignored.
                try
                {
                    if (output != null)
                    {
                        output.close();
                    }
                }
                catch (global::java.io.IOException)
                {
                }
                if (connection != null)
                {
                    connection.disconnect();
                }
            }
        }

        private void post(Report report)
        {
            // Reports made after a stop are never queued.
            if (!this.mStopped)
            {
                this.mMainThreadExecutor.execute(report);
            }
        }

        /// <summary>
        /// One listener call, made on the main thread unless the task was stopped meanwhile.
        /// </summary>
        private sealed class Report : global::java.lang.Object, global::java.lang.Runnable
        {
            /// <summary>
            /// Report kinds; FAILED is handled by the default case in run.
            /// </summary>
            internal const int WROTE_DATA = 0, RESUMED = 1, COMPLETED = 2, FAILED = 3;

            private readonly JavaishDownloadTask mTask;
            private readonly int mKind;
            private readonly long mBytes;
            private readonly long mTotal;
            private readonly long mExpected;
            private readonly global::java.lang.Exception mError;

            internal Report(JavaishDownloadTask task, int kind, long bytes, long total, long expected, global::java.lang.Exception error)
            {
                this.mTask = task;
                this.mKind = kind;
                this.mBytes = bytes;
                this.mTotal = total;
                this.mExpected = expected;
                this.mError = error;
            }

            public void run()
            {
                // A stop that comes between posting and running drops the report here.
                if (this.mTask.mStopped)
                {
                    return;
                }
                DownloadListener listener = this.mTask.mListener;
                switch (this.mKind)
                {
                    case WROTE_DATA:
                        listener.downloadTaskWroteData(this.mTask, this.mBytes, this.mTotal, this.mExpected);
                        break;
                    case RESUMED:
                        listener.downloadTaskResumed(this.mTask, this.mTotal, this.mExpected);
                        break;
                    case COMPLETED:
                        listener.downloadTaskCompleted(this.mTask, new JavaishDownloadedFile(this.mTask.mLocalFile));
                        break;
                    default:
                        listener.downloadTaskFailed(this.mTask, this.mError);
                        break;
                }
            }
        }
    }
}
