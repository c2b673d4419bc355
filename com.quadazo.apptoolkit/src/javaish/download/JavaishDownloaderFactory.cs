/*
 * Builds JavaishDownloader instances that all share the executor and temporary directory given
 * once at construction, while each downloader gets its own listener.
 */
using IKVM.Attributes;
using IKVM.Runtime;
using System;

using com.quadazo.apptoolkit.shared.download;

namespace com.quadazo.apptoolkit.javaish.download
{
    public sealed class JavaishDownloaderFactory : global::java.lang.Object, DownloaderFactory
    {
        private readonly global::java.util.concurrent.Executor mMainThreadExecutor;

        private readonly string mTemporaryDirectoryPath;

        public JavaishDownloaderFactory(global::java.util.concurrent.Executor mainThreadExecutor, string temporaryDirectoryPath)
        {
            this.mMainThreadExecutor = mainThreadExecutor;
            this.mTemporaryDirectoryPath = temporaryDirectoryPath;
        }

        /// <summary>
        /// Makes a new downloader on every call and caches nothing, so each listener stays tied to
        /// the downloader created with it.
        /// </summary>
        public Downloader newDownloader(DownloadListener listener)
        {
            return new JavaishDownloader(this.mMainThreadExecutor, this.mTemporaryDirectoryPath, listener);
        }
    }
}
