/*
 * Keeps one ordered list of Link objects both in memory and in a single JSON file. The constructor
 * loads the file, accepting either a bare array of links or an object whose "items" array holds
 * them. save always writes the object form. getLinks hands out the in-memory list, and setLinks is
 * the only call that changes it, replacing the list and rewriting the file.
 */
using System;
using java.util;
using System.Collections;

namespace com.quadazo.apptoolkit.javaish.content
{
    sealed public class FilesystemLinkSequenceStore : java.lang.Object, com.quadazo.apptoolkit.shared.content.LinkSequenceStore
    {
        #region 
        /// <summary>
        /// Path of the JSON file: the constructor reads it, and each save overwrites it.
        /// </summary>
        private string mPath;
        /// <summary>
        /// Links in sequence order. save writes them in this order, and the constructor reads them
        /// back the same way.
        /// </summary>
        private java.util.ArrayList mLinks;


        /// <summary>
        /// Writes {"items":[...]} over the whole file; an IOException is rethrown as a
        /// RuntimeException.
        /// </summary>
        private void save()
        {
            java.io.OutputStreamWriter osw = null;
            com.quadazo.apptoolkit.shared.json.stream.JsonWriter jsonWriter;
            java.util.Iterator i;
            try
            {
                osw = new java.io.OutputStreamWriter(new java.io.BufferedOutputStream(new java.io.FileOutputStream(mPath)), "UTF-8");
                jsonWriter = new com.quadazo.apptoolkit.shared.json.stream.DefaultJsonWriter(osw);
                jsonWriter.beginObject();
                jsonWriter.name("items");
                jsonWriter.beginArray();
                for (i = mLinks.iterator(); i.hasNext();
                )
                {
                    com.quadazo.apptoolkit.shared.content.Link link = (com.quadazo.apptoolkit.shared.content.Link) i.next();
                    link.writeJson(jsonWriter);
                }
                jsonWriter.endArray();
                jsonWriter.endObject();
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
        /// Begins with an empty list. IOException and JsonDeserializationException are caught and
        /// dropped, so a missing file gives no links, and a file that fails to parse keeps the
        /// links read before the failure. Nothing is written here.
        /// </summary>
        public FilesystemLinkSequenceStore(string path)
        {
            mLinks = new java.util.ArrayList();
            mPath = path;
            global::java.io.FileInputStream fis = null;
            try
            {
                fis = new java.io.FileInputStream(mPath);
                if (fis!=null)
                {
                    com.quadazo.apptoolkit.shared.json.stream.JsonReader jsonReader = new com.quadazo.apptoolkit.shared.json.stream.DefaultJsonReader(new com.quadazo.apptoolkit.javaish.io.JavaishToSharedReaderAdapter(new java.io.InputStreamReader(new java.io.BufferedInputStream(fis), "UTF-8")));
                    // peek picks the layout without consuming input: a leading array means bare
                    // links, and anything else is read as an object. For example, [{...},{...}]
                    // and {"items":[{...},{...}]} both load two links.
                    if (jsonReader.peek() == com.quadazo.apptoolkit.shared.json.stream.JsonToken.BEGIN_ARRAY)
                    {
                    jsonReader.beginArray();
                        while (jsonReader.hasNext())
                        {
                        com.quadazo.apptoolkit.shared.content.Link newLink = com.quadazo.apptoolkit.shared.content.Link.fromJson(jsonReader);
                        mLinks.add(newLink);
                        }
                        jsonReader.endArray();
                    }
                    else
                    {
                    jsonReader.beginObject();
                    while (jsonReader.hasNext())
                    {
                    string name = jsonReader.nextName();
                            if (java.lang.String.instancehelper_equals(name, "items"))
                            {
                            jsonReader.beginArray();
                    while (jsonReader.hasNext())
                    {
                            com.quadazo.apptoolkit.shared.content.Link newLink = com.quadazo.apptoolkit.shared.content.Link.fromJson(jsonReader);
                            mLinks.add(newLink);
                            }
                            jsonReader.endArray();
                    }
                            else
                            {
                            // Keys other than "items" are skipped. If "items" appears twice, both
                            // arrays are appended in turn.
                            jsonReader.skipValue();
                    }
                    }
                        jsonReader.endObject();
                    }
                    jsonReader.close();
                }
                else
                {
                return ;
                }
            }
            catch (java.io.IOException)
            {
            }
            catch (com.quadazo.apptoolkit.shared.json.exception.JsonDeserializationException)
            {
            }
            finally
            {
                if (fis != null)
                {
                    fis.close();
                }
            }
        }
        #endregion

        #region 
        /// <summary>
        /// Returns the current list; setLinks puts a new list in its place, so a caller holding
        /// this one across setLinks keeps the old sequence.
        /// </summary>
        public java.lang.Iterable getLinks()
        {
            return mLinks;
        }

        public void setLinks(java.lang.Iterable links)
        {
                // A new list is filled, so passing getLinks() itself copies it rather than
                // clearing it first.
                mLinks = new java.util.ArrayList();
                for (java.util.Iterator i = links.iterator(); i.hasNext();
                )
                {
                com.quadazo.apptoolkit.shared.content.Link link = (com.quadazo.apptoolkit.shared.content.Link) i.next();
                mLinks.add(link);
            }
            // Each call rewrites the whole file, even when the new sequence equals the old one.
            save();
        }

        #endregion
    }
}
