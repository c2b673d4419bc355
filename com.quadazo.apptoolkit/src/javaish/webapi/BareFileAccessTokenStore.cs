/*
 * Keeps a single access token in memory and mirrors it to a plain file at the given path. The
 * constructor loads the file once and trims the text; a blank file is deleted, and a missing or
 * unreadable one means no token. put and remove change the cached value first and then rewrite or
 * delete the file. exists and get read only the cache, so later outside edits to the file go
 * unseen.
 */
namespace com.quadazo.apptoolkit.javaish.webapi
{
    public sealed class BareFileAccessTokenStore : java.lang.Object, com.quadazo.apptoolkit.shared.webapi.AccessTokenStore
    {
        private string mAccessToken = null;
        private readonly string mPath;

        /// <summary>
        /// Copies the stream in 1 KiB chunks until read reports end of stream with -1.
        /// </summary>
        private static byte[] readAll(java.io.InputStream @is)
        {
            java.io.ByteArrayOutputStream bos = new java.io.ByteArrayOutputStream();
            byte[] b = new byte[1024];
            while (true)
            {
                int cnt = @is.read(b);
                if (cnt == -1)
                {
                    return bos.toByteArray();
                }
                bos.write(b, 0, cnt);
            }
        }

        public void remove()
        {
            this.mAccessToken = null;
            save();
        }

        /// <summary>
        /// A null token deletes the file rather than writing an empty one; otherwise the whole file
        /// is replaced with the token text.
        /// </summary>
        private void save()
        {
            if (this.mAccessToken == null)
            {
                java.io.File file = new java.io.File(this.mPath);
                file.delete();
                return;
            }
            java.io.FileWriter fileWriter = null;
            try
            {
                fileWriter = new java.io.FileWriter(this.mPath);
                fileWriter.write(this.mAccessToken);
                fileWriter.close();
            }
            catch (java.io.IOException x)
            {
                // The cached value is already updated when a write fails, so memory and file can
                // then differ.
                x.printStackTrace();
                if (fileWriter != null)
                {
                    fileWriter.close();
                }
                throw new java.lang.RuntimeException(x);
            }
        }

        public BareFileAccessTokenStore(string path)
        {
            this.mPath = path;
            java.io.FileInputStream fileInputStream = null;
            try
            {
                fileInputStream = new java.io.FileInputStream(this.mPath);
                byte[] bytes = readAll(fileInputStream);
                fileInputStream.close();
                this.mAccessToken = java.lang.String.instancehelper_trim(java.lang.String.newhelper(bytes));
                if (this.mAccessToken.Equals(""))
                {
                    remove();
                }
            }
            catch (java.io.IOException)
            {
                this.mAccessToken = null;
                if (fileInputStream != null)
                {
                    fileInputStream.close();
                }
            }
        }

        public bool exists()
        {
            return this.mAccessToken != null;
        }

        public string get()
        {
            return this.mAccessToken;
        }

        public void put(string newValue)
        {
            this.mAccessToken = newValue;
            save();
        }
    }
}
