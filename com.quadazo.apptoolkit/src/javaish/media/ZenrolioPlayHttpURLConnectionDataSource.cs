/*
 * Serves byte ranges of an HTTP resource to the native player. connect stores the URI and headers
 * that reconnectAtOffset reuses. readAt reads on while the requested offset matches mCurrentOffset
 * and reconnects at the new offset otherwise. A successful reply sets mTotalSize from
 * Content-Range for a 206, or from Content-Length for a 200 at offset 0. disconnect sets
 * mCurrentOffset to -1, so the next readAt always reconnects.
 */
namespace com.quadazo.apptoolkit.javaish.media
{
    /// <summary>
    /// Feeds the native player over HttpURLConnection. One connection reads forward from an offset;
    /// a read at any other offset reconnects there with a Range request. Results follow the
    /// native status codes: 0 is OK, negative values are errors, and a read of 0 bytes is the end.
    /// </summary>
    public sealed class ZenrolioPlayHttpURLConnectionDataSource : global::java.lang.Object, ZenrolioPlayHttpDataSource
    {
        private const int OK = 0;
        private const int NO_INIT = -19;
        private const int ERROR_IO = -1004;

        private string mUri;
        private string[] mHeaderNames;
        private string[] mHeaderValues;
        private global::java.net.HttpURLConnection mConnection;
        private global::java.io.InputStream mInputStream;
        /// <summary>
        /// Stays -1 while disconnected, so no real offset matches it and readAt reconnects.
        /// </summary>
        private long mCurrentOffset = -1;
        /// <summary>
        /// Stays -1 when the size is unknown; disconnect leaves it as it is.
        /// </summary>
        private long mTotalSize = -1;

        public int connect(string uri, string[] headerNames, string[] headerValues, long offset)
        {
            this.disconnect();
            this.mUri = uri;
            this.mHeaderNames = headerNames;
            this.mHeaderValues = headerValues;
            return this.reconnectAtOffset(offset);
        }

        public void disconnect()
        {
            if (this.mConnection != null)
            {
                this.mConnection.disconnect();
            }
            this.mConnection = null;
            this.mInputStream = null;
            this.mCurrentOffset = -1;
        }

        public int initCheck()
        {
            return this.mConnection != null ? OK : NO_INIT;
        }

        public int reconnectAtOffset(long offset)
        {
            this.disconnect();
            try
            {
                global::java.net.HttpURLConnection connection = (global::java.net.HttpURLConnection)new global::java.net.URL(this.mUri).openConnection();
                // Header names and values are paired by index; a null names array sends no
                // headers.
                for (int i = 0; this.mHeaderNames != null && i < this.mHeaderNames.Length; i++)
                {
                    connection.setRequestProperty(this.mHeaderNames[i], this.mHeaderValues[i]);
                }
                if (offset > 0)
                {
                    connection.setRequestProperty("Range", "bytes=" + offset + "-");
                }
                int code = connection.getResponseCode();
                long length = connection.getContentLength();
                // A 206 answers the Range request. A 200 is accepted only at offset 0, because a
                // 200 holds the content from its first byte.
                if (code == 206)
                {
                    // "Content-Range: bytes 100-999/1000" gives the full size after the slash.
                    string range = connection.getHeaderField("Content-Range");
                    int slash = range == null ? -1 : range.LastIndexOf('/');
                    long size;
                    // For the example above, mTotalSize is 1000; a missing header or a size that
                    // does not parse, such as *, gives -1.
                    this.mTotalSize = slash != -1 && long.TryParse(range.Substring(slash + 1), out size) ? size : -1;
                }
                else if (code == 200 && offset == 0)
                {
                    // Content-Length is the whole size here, or -1 if the server sends none.
                    this.mTotalSize = length;
                }
                else
                {
                    // Any other status, including a 200 to a Range request, counts as an I/O
                    // error.
                    connection.disconnect();
                    return ERROR_IO;
                }
                this.mInputStream = connection.getInputStream();
                // The fields are set only after success, so a failed attempt leaves the source
                // disconnected.
                this.mConnection = connection;
                this.mCurrentOffset = offset;
                return OK;
            }
            catch (global::java.io.IOException)
            {
                return ERROR_IO;
            }
        }

        public long readAt(long offset, byte[] buffer, long size)
        {
            if (offset != this.mCurrentOffset && this.reconnectAtOffset(offset) != OK)
            {
                return ERROR_IO;
            }
            try
            {
                // Reads no more than the smaller of size and the buffer length, so a size beyond
                // int range is capped before the cast.
                int n = this.mInputStream.read(buffer, 0, (int)global::System.Math.Min(size, buffer.Length));
                if (n == -1)
                {
                    // End of stream is reported as 0 bytes read.
                    return 0;
                }
                // Moving the offset forward lets the next read in sequence go on without
                // reconnecting.
                this.mCurrentOffset += n;
                return n;
            }
            catch (global::java.io.IOException)
            {
                return ERROR_IO;
            }
        }

        public long getSize()
        {
            return this.mTotalSize;
        }

        public string getUri()
        {
            return this.mUri;
        }

        public string getMIMEType()
        {
            string type = this.mConnection == null ? null : this.mConnection.getContentType();
            // With no connection or no Content-Type, the general binary type is returned.
            return type != null ? type : "application/octet-stream";
        }

        public sealed class Factory : global::java.lang.Object, ZenrolioPlayHttpDataSourceFactory
        {
            public ZenrolioPlayHttpDataSource newHttpDataSource(string uri, int flags)
            {
                // Each call returns a fresh source, which has no connection until connect is
                // called.
                return new ZenrolioPlayHttpURLConnectionDataSource();
            }
        }
    }
}
