/*
 * Builds a multipart POST that uploads one local file under the part name "file", with no other
 * form fields. The file is read fully into memory while the request is being constructed, so a
 * read failure aborts construction with an unchecked exception. The server's reply body is
 * ignored, and success reaches the listener as a null response.
 */
namespace com.quadazo.apptoolkit.javaish.voicemessage
{
    public sealed class VoiceMessageUploadRequest : com.quadazo.apptoolkit.shared.webapi.MimePostRequest
    {
        private readonly com.quadazo.apptoolkit.shared.http.client.Response.Listener mListener;

        /// <summary>
        /// Reads the file in 64 KiB chunks into memory; any non-positive read count ends the loop,
        /// so an empty file yields a zero-length part.
        /// </summary>
        private static java.util.HashMap getFiles(string filePath, string externalFileName, string contentType)
        {
            java.io.FileInputStream fis = null;
            try
            {
                fis = new java.io.FileInputStream(filePath);
                java.io.ByteArrayOutputStream bos = new java.io.ByteArrayOutputStream();
                byte[] buffer = new byte[65536];
                while (true)
                {
                    int nBytes = fis.read(buffer);
                    if (nBytes > 0)
                    {
                        bos.write(buffer, 0, nBytes);
                    }
                    else
                    {
                        byte[] data = bos.toByteArray();
                        // A read failure closes the stream in the finally block below instead.
                        fis.close();
                        com.quadazo.apptoolkit.shared.webapi.MimePostRequest.FilePart fp = new com.quadazo.apptoolkit.shared.webapi.MimePostRequest.FilePart(externalFileName, contentType, data);
                        java.util.HashMap files = new java.util.HashMap();
                        files.put("file", fp);
                        return files;
                    }
                }
            }
            catch (java.io.IOException x)
            {
                // Wrapping the checked exception lets it escape through the constructor's base
                // call.
                x.printStackTrace();
                throw new java.lang.RuntimeException(x);
            }
            finally
            {
                if (fis != null)
                {
                    fis.close();
                }
            }
        }

        public void deliverResponse(java.lang.Void response)
        {
            this.mListener.onResponse(response);
        }

        /// <summary>
        /// Untyped entry point from the base class; the cast accepts the null that
        /// parseNetworkResponse produces.
        /// </summary>
        public override void deliverResponse(object obj)
        {
            deliverResponse((java.lang.Void)obj);
        }

        /// <summary>
        /// getFiles runs as a base-call argument, before mListener is set, so the file is read
        /// before this object is usable.
        /// </summary>
        public VoiceMessageUploadRequest(string url, string filePath, string externalFileName, string contentType, com.quadazo.apptoolkit.shared.http.client.Response.Listener listener, com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener errorListener)
            : base(url, new java.util.HashMap(), getFiles(filePath, externalFileName, contentType), errorListener)
        {
            this.mListener = listener;
        }

        public override com.quadazo.apptoolkit.shared.http.client.Response parseNetworkResponse(com.quadazo.apptoolkit.shared.http.client.NetworkResponse response)
        {
            return com.quadazo.apptoolkit.shared.http.client.Response.success(null);
        }
    }
}
