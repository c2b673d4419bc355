/*
 * Wraps a downloaded temporary file and moves it to its final place, taking only file: URLs and
 * turning them into local paths by dropping the scheme prefix.
 */
using IKVM.Attributes;
using IKVM.Runtime;
using System;
using com.quadazo.apptoolkit.shared.download;

namespace com.quadazo.apptoolkit.javaish.download
{
    public sealed class JavaishDownloadedFile : global::java.lang.Object, DownloadedFile
    {
        private readonly global::java.io.File mTemporaryFile;

        public JavaishDownloadedFile(global::java.io.File temporaryFile)
        {
            this.mTemporaryFile = temporaryFile;
        }

        public JavaishDownloadedFile(string temporaryPath) : this(new global::java.io.File(temporaryPath))
        {
        }

        /// <summary>
        /// Moves the temporary file to the local path in a file: URL, and throws for any other
        /// scheme, and an IOException when the move fails.
        /// </summary>
        public void moveToFinalUrl(string finalUrl)
        {
            if (!finalUrl.StartsWith("file:", StringComparison.Ordinal))
            {
                throw new global::java.lang.IllegalArgumentException("finalUrl must be a file URL");
            }

            global::java.io.File finalFile;
            if (finalUrl.StartsWith("file://", StringComparison.Ordinal))
            {
                finalFile = new global::java.io.File(finalUrl.Substring(7));
            }
            else
            {
                // Drops only the five characters of "file:", so "file:/tmp/a.mp3" becomes
                // "/tmp/a.mp3".
                finalFile = new global::java.io.File(finalUrl.Substring(5));
            }

            // File.renameTo reports failure by returning false rather than throwing, so the false
            // result is turned into an exception here.
            if (!this.mTemporaryFile.renameTo(finalFile))
            {
                throw new global::java.io.IOException("couldn't move the download to " + finalFile.getAbsolutePath());
            }
        }
    }
}
