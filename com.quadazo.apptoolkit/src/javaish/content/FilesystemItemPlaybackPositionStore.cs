/*
 * Keeps a playback position, an optional link and a synced flag for each URL in a HashMap. The map
 * is loaded once from a JSON file when the store is built, and each change writes the whole file
 * again. The constructor reads the file. put and a non-empty clear update the map and then call
 * save, which overwrites the file with an object whose "items" array holds each Entry as written
 * by Entry.writeJson. Reading accepts that array and also top-level keys beginning with "http",
 * each read as one entry under that name. has, count, get and getAllEntries read only the map,
 * never the file.
 */
using System;


namespace com.quadazo.apptoolkit.javaish.content
{
    sealed public class FilesystemItemPlaybackPositionStore : java.lang.Object, com.quadazo.apptoolkit.shared.content.ItemPlaybackPositionStore
    {
        #region 
        /// <summary>
        /// Path of the JSON file: the constructor reads it once, and every save truncates and
        /// rewrites it.
        /// </summary>
        private string mPath;
        /// <summary>
        /// Maps each URL string to its Entry. save writes only the values, so on load each entry is
        /// filed again under the url stored inside it.
        /// </summary>
        private java.util.HashMap mMap;


        /// <summary>
        /// Writes the whole map as {"items":[...]} in HashMap iteration order, so the order of
        /// entries in the file can differ between saves. An IOException is rethrown wrapped in
        /// RuntimeException. Because FileOutputStream truncates on opening, a failure part way
        /// leaves the file holding only what was written so far.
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
                for (i = mMap.values().iterator(); i.hasNext();
                )
                {
                    com.quadazo.apptoolkit.javaish.content.FilesystemItemPlaybackPositionStore.Entry entry = (com.quadazo.apptoolkit.javaish.content.FilesystemItemPlaybackPositionStore.Entry) i.next();
                    entry.writeJson(jsonWriter);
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
        /// Starts with an empty map, so a missing or unreadable file gives an empty store rather
        /// than an error, because IOException and JsonDeserializationException are caught and
        /// dropped. Entries read before such a failure stay in the map. Nothing is written here;
        /// the file is created by the first save.
        /// </summary>
        public FilesystemItemPlaybackPositionStore(string path)
        {
            mMap = new java.util.HashMap();
            mPath = path;
            global::java.io.FileInputStream fis = null;
            try
            {
                // Opening a file that does not exist throws FileNotFoundException, an IOException,
                // which ends the load with the map empty.
                fis = new java.io.FileInputStream(mPath);
                if (fis!=null)
                {
                    com.quadazo.apptoolkit.shared.json.stream.JsonReader jsonReader = new com.quadazo.apptoolkit.shared.json.stream.DefaultJsonReader(new com.quadazo.apptoolkit.javaish.io.JavaishToSharedReaderAdapter(new java.io.InputStreamReader(new java.io.BufferedInputStream(fis), "UTF-8")));
                    jsonReader.beginObject();
                    while (jsonReader.hasNext())
                    {
                    string name = jsonReader.nextName();
                    // Current layout: an array of full entry objects, each filed under the url it
                    // carries. A later entry with the same url replaces an earlier one.
                    if (java.lang.String.instancehelper_equals(name, "items"))
                    {
                    jsonReader.beginArray();
                            while (jsonReader.hasNext())
                            {
                            com.quadazo.apptoolkit.javaish.content.FilesystemItemPlaybackPositionStore.Entry e = com.quadazo.apptoolkit.javaish.content.FilesystemItemPlaybackPositionStore.Entry.fromJson(jsonReader);
                            mMap.put(e.getUrl(), e);
                            }
                            jsonReader.endArray();
                    }
                    else
                    {
                    // Keyed layout: the key itself is the URL unless the body has a "url" field.
                    // For example, a key "httpfoo" with body {"synced": true} gives
                    // Entry("httpfoo", null, null, true). The field rules match Entry.fromJson,
                    // including "item" as another name for "link".
                    if (java.lang.String.instancehelper_startsWith(name, "http"))
                    {
                    jsonReader.beginObject();
                            string _url = name;
                            com.quadazo.apptoolkit.shared.content.ItemPlaybackPosition _position = null;
                            com.quadazo.apptoolkit.shared.content.Link _link = null;
                            bool _synced = false;
                            while (jsonReader.hasNext())
                            {
                            name = jsonReader.nextName();
                            if (java.lang.String.instancehelper_equals(name, "url"))
                            {
                            _url = jsonReader.nextString();
                            }
                            else
                            {
                            if (java.lang.String.instancehelper_equals(name, "position"))
                            {
                            _position = com.quadazo.apptoolkit.shared.content.ItemPlaybackPosition.fromJson(jsonReader);
                            }
                            else
                            {
                            if (java.lang.String.instancehelper_equals(name, "link") || java.lang.String.instancehelper_equals(name, "item"))
                            {
                            _link = com.quadazo.apptoolkit.shared.content.Link.fromJson(jsonReader);
                            }
                            else
                            {
                            if (java.lang.String.instancehelper_equals(name, "synced"))
                            {
                            _synced = jsonReader.nextBoolean();
                            }
                            else
                            {
                            jsonReader.skipValue();
                            }
                            }
                            }
                            }
                            }
                            jsonReader.endObject();
                            // When the body had a "url" field, the entry is filed under that value
                            // rather than under the key.
                            com.quadazo.apptoolkit.javaish.content.FilesystemItemPlaybackPositionStore.Entry e = new com.quadazo.apptoolkit.javaish.content.FilesystemItemPlaybackPositionStore.Entry(_url, _position, _link, _synced);
                            mMap.put(e.getUrl(), e);
                    }
                    else
                    {
                    // Keys that are neither "items" nor start with "http" are skipped together
                    // with their values.
                    jsonReader.skipValue();
                    }
                    }
                    }
                    jsonReader.endObject();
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

        #region inner classes
        /// <summary>
        /// Immutable record of one URL's position, link and synced flag; the store replaces an
        /// Entry rather than changing it.
        /// </summary>
        sealed internal class Entry : java.lang.Object, com.quadazo.apptoolkit.shared.content.ItemPlaybackPositionStore.Entry
        {
            #region 
            private string mUrl;
            private com.quadazo.apptoolkit.shared.content.ItemPlaybackPosition mPosition;
            private com.quadazo.apptoolkit.shared.content.Link mLink;
            private bool mSynced;


            public Entry(string _url, com.quadazo.apptoolkit.shared.content.ItemPlaybackPosition _position, com.quadazo.apptoolkit.shared.content.Link _link, bool _synced)
            {
            mUrl = _url;
            mPosition = _position;
            mLink = _link;
            mSynced = _synced;
            }

            public string getUrl()
            {
                return mUrl;
            }

            public com.quadazo.apptoolkit.shared.content.ItemPlaybackPosition getPosition()
            {
                return mPosition;
            }

            public com.quadazo.apptoolkit.shared.content.Link getLink()
            {
                return mLink;
            }

            public bool isSynced()
            {
                return mSynced;
            }

            /// <summary>
            /// A null position or link is left out, as fromJson reads a missing field back as null.
            /// </summary>
            public void writeJson(com.quadazo.apptoolkit.shared.json.stream.JsonWriter jsonWriter)
            {
                jsonWriter.beginObject();
            jsonWriter.name("url");
            jsonWriter.value(mUrl);
            if (mPosition != null)
            {
            jsonWriter.name("position");
            mPosition.writeJson(jsonWriter);
            }
            if (mLink != null)
            {
            jsonWriter.name("link");
            mLink.writeJson(jsonWriter);
            }
            jsonWriter.name("synced");
            jsonWriter.value(mSynced);
            jsonWriter.endObject();
            }

            /// <summary>
            /// Reads one entry object whose fields may come in any order. Unknown fields are
            /// skipped, and missing ones stay null or false. A missing url field gives an Entry
            /// whose url is null, and the constructor then uses that null as its map key.
            /// </summary>
            public static com.quadazo.apptoolkit.javaish.content.FilesystemItemPlaybackPositionStore.Entry fromJson(com.quadazo.apptoolkit.shared.json.stream.JsonReader jsonReader)
            {
                jsonReader.beginObject();
            string url = null;
            com.quadazo.apptoolkit.shared.content.ItemPlaybackPosition position = null;
            com.quadazo.apptoolkit.shared.content.Link link = null;
            bool synced = false;
            while (jsonReader.hasNext())
            {
                string name = jsonReader.nextName();
            if (java.lang.String.instancehelper_equals(name, "url"))
            {
            url = jsonReader.nextString();
                }
                else
                {
            if (java.lang.String.instancehelper_equals(name, "position"))
            {
            position = com.quadazo.apptoolkit.shared.content.ItemPlaybackPosition.fromJson(jsonReader);
                    }
                    else
                    {
            // "item" is read the same as "link", while writeJson always writes "link".
            if (java.lang.String.instancehelper_equals(name, "link") || java.lang.String.instancehelper_equals(name, "item"))
            {
            link = com.quadazo.apptoolkit.shared.content.Link.fromJson(jsonReader);
                            }
                            else
                            {
            if (java.lang.String.instancehelper_equals(name, "synced"))
            {
            synced = jsonReader.nextBoolean();
                                    }
                                    else
                                    {
            jsonReader.skipValue();
                                    }
                            }
                    }
                }
            }
            jsonReader.endObject();
            return new com.quadazo.apptoolkit.javaish.content.FilesystemItemPlaybackPositionStore.Entry(url, position, link, synced);
            }
            #endregion
        }
        #endregion

        #region 
        public bool has(string url)
        {
            return mMap.containsKey(url);
        }

        public int count()
        {
            return mMap.size();
        }

        /// <summary>
        /// Returns the map's live values view, not a snapshot, so later put or clear calls show
        /// through it.
        /// </summary>
        public global::java.lang.Iterable getAllEntries()
        {
            return mMap.values();
        }

        /// <summary>
        /// Returns null both when the URL is absent and when its entry holds no position; has tells
        /// the two cases apart.
        /// </summary>
        public com.quadazo.apptoolkit.shared.content.ItemPlaybackPosition get(string url)
        {
            if (!mMap.containsKey(url))
            return null;
            else
            return ((com.quadazo.apptoolkit.shared.content.ItemPlaybackPositionStore.Entry) mMap.get(url)).getPosition();
        }

        /// <summary>
        /// Replaces any entry for url and then rewrites the file, so each call costs one full save.
        /// The map key is the url argument, and the file keeps the same value inside the Entry.
        /// </summary>
        public void put(string url, com.quadazo.apptoolkit.shared.content.ItemPlaybackPosition position, com.quadazo.apptoolkit.shared.content.Link link, bool synced)
        {
                com.quadazo.apptoolkit.javaish.content.FilesystemItemPlaybackPositionStore.Entry entry = new com.quadazo.apptoolkit.javaish.content.FilesystemItemPlaybackPositionStore.Entry(url, position, link, synced);
            mMap.put(url, entry);
            save();
        }

        /// <summary>
        /// Skipping save when the map is already empty leaves the file untouched, and no file is
        /// created if none exists.
        /// </summary>
        public void clear()
        {
            if (mMap.size() > 0)
            {
                mMap.clear();
                save();
            }
        }

        #endregion
    }
}
