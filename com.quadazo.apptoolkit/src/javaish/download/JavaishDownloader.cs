/*
 * Creates one download task per URL and places its file in the temporary directory, under a name
 * built from the URL. Each task gets the shared main-thread executor and listener. Tasks are
 * started before they are returned.
 */
using IKVM.Attributes;
using IKVM.Runtime;
using System;

using com.quadazo.apptoolkit.shared.util;
using com.quadazo.apptoolkit.shared.download;

namespace com.quadazo.apptoolkit.javaish.download
{
    internal sealed class JavaishDownloader : global::java.lang.Object, Downloader
    {
        private readonly global::java.util.concurrent.Executor mMainThreadExecutor;

        private readonly string mTemporaryDirectoryPath;

        private readonly DownloadListener mListener;

        internal JavaishDownloader(global::java.util.concurrent.Executor mainThreadExecutor, string temporaryDirectoryPath, DownloadListener listener)
        {
            this.mMainThreadExecutor = mainThreadExecutor;
            this.mTemporaryDirectoryPath = temporaryDirectoryPath;
            this.mListener = listener;
        }

        /// <summary>
        /// Always false for this class, whatever URL is downloaded.
        /// </summary>
        public bool isPersistent()
        {
            return false;
        }

        public DownloadTask startDownloadTask(string url)
        {
            // The file name is the MD5.md5 result for the URL with a .download suffix, inside the
            // temporary directory given at construction.
            var localFile = new global::java.io.File(this.mTemporaryDirectoryPath,
                string.Format("{0}.download", MD5.md5(url)));
            var task = new JavaishDownloadTask(
                url, localFile, this.mMainThreadExecutor,
                this.mListener);
            // start() is called here before returning, so callers receive a task that has already
            // been started.
            task.start();
            return task;
        }
    }
}
