/*
 * Stores each LinkList in its own JSON file inside one directory, named by the MD5 of the list's
 * URL plus ".json", so every URL maps to a fixed file name and no index is kept. put overwrites
 * that file, get parses it, has checks that it can be opened, and remove deletes it.
 */
using System;
using System.Text;


namespace com.quadazo.apptoolkit.javaish.content
{
    sealed public class FilesystemLinkListStore : java.lang.Object, com.quadazo.apptoolkit.shared.content.LinkListStore
    {
        #region 
        private string mDirectoryPath;
        #endregion

        #region 
        /// <summary>
        /// Whatever string MD5.md5 returns for the URL, ".json" is appended to it, so equal URLs
        /// always share one file.
        /// </summary>
        private string getFileName(string url)
        {
            return new java.lang.StringBuilder().append(com.quadazo.apptoolkit.shared.util.MD5.md5(url)).append(".json").toString();
        }

        private java.io.File getFile(string url)
        {
            return new java.io.File(mDirectoryPath, getFileName(url));
        }

        public FilesystemLinkListStore(string directoryPath)
        {
            mDirectoryPath = directoryPath;
        }

        /// <summary>
        /// Opens the file and closes it again without reading it. Any IOException, such as a
        /// missing or unreadable file, gives false.
        /// </summary>
        public bool has(string url)
        {
            try
            {
                global::java.io.FileInputStream fis = new java.io.FileInputStream(getFile(url));
                if (fis!=null)
                {
                fis.close();
                return true;
                }
                else
                {
                return false;
                }
            }
            catch (java.io.IOException)
            {
            }

            return false;
        }

        /// <summary>
        /// Unlike has, a missing file here surfaces as a RuntimeException wrapping the IOException,
        /// so has is the way to test for a list first. The url is also passed into
        /// LinkList.fromJson along with the reader.
        /// </summary>
        public com.quadazo.apptoolkit.shared.content.LinkList get(string url)
        {
            global::java.io.FileInputStream fis = null;
            try
            {
                fis = new java.io.FileInputStream(getFile(url));
                java.io.InputStreamReader isr = new java.io.InputStreamReader(new java.io.BufferedInputStream(fis), "UTF-8");
                com.quadazo.apptoolkit.shared.json.stream.JsonReader jsonReader = new com.quadazo.apptoolkit.shared.json.stream.DefaultJsonReader(new com.quadazo.apptoolkit.javaish.io.JavaishToSharedReaderAdapter(isr));
                com.quadazo.apptoolkit.shared.content.LinkList _result = com.quadazo.apptoolkit.shared.content.LinkList.fromJson(jsonReader, null, url, null);
                jsonReader.close();
                return _result;
            }
            catch (java.io.IOException ioe)
            {
                throw new java.lang.RuntimeException(ioe);
            }
            finally
            {
                if (fis != null)
                {
                    fis.close();
                }
            }
        }

        /// <summary>
        /// Creates or truncates the file for url and writes the list into it; an IOException is
        /// rethrown inside a RuntimeException.
        /// </summary>
        public void put(string url, com.quadazo.apptoolkit.shared.content.LinkList linkList)
        {
            java.io.OutputStreamWriter osw = null;
            try
            {
                osw = new java.io.OutputStreamWriter(new java.io.BufferedOutputStream(new java.io.FileOutputStream(getFile(url))), "UTF-8");
                com.quadazo.apptoolkit.shared.json.stream.JsonWriter jsonWriter = new com.quadazo.apptoolkit.shared.json.stream.DefaultJsonWriter(osw);
                linkList.writeJson(jsonWriter);
                jsonWriter.close();
                osw.close();
            }
            catch (java.io.IOException ioe)
            {
                throw new java.lang.RuntimeException(ioe);
            }
            finally
            {
                // Closes the file on a failure too; closing it again after success does nothing.
                if (osw != null)
                {
                    osw.close();
                }
            }
        }

        /// <summary>
        /// The result of File.delete is ignored, so removing a URL that has no file does nothing
        /// and reports nothing.
        /// </summary>
        public void remove(string url) {
            getFile(url).delete();
        }
        #endregion
    }
}
