/*
 * Keeps a set of links in memory, keyed by each link's URL, and mirrors that set in one JSON file
 * at the given path. The constructor loads the file once. After that the map is the source of
 * truth, and each add or successful remove rewrites the whole file through save. Lookups by has
 * and remove go through get, which also matches a link by its playlist or page URL, so a link can
 * resolve to a stored entry whose key came from a different field.
 */
using IKVM.Attributes;
using IKVM.Runtime;
using com.quadazo.apptoolkit.shared.content;
using com.quadazo.apptoolkit.shared.json.exception;
using com.quadazo.apptoolkit.shared.json.stream;
using com.quadazo.apptoolkit.javaish.io;

namespace com.quadazo.apptoolkit.javaish.content
{
    public sealed class FilesystemPresetStore : global::java.lang.Object, global::com.quadazo.apptoolkit.shared.content.PresetStore
    {
        /// <summary>
        /// The file that the constructor reads and that save overwrites in full; the constructor
        /// also moves it aside when its JSON is malformed.
        /// </summary>
        private readonly string mPath;

        /// <summary>
        /// Maps a link's getUrl() string to the Link itself; a later link with the same URL
        /// replaces the earlier one, both when loading and in add.
        /// </summary>
        private readonly global::java.util.HashMap mMap;

        /// <summary>
        /// Tries the argument's own URL, then its playlist URL, then its page URL as keys, and
        /// returns the first stored hit. For example, a link whose URL is not stored but whose
        /// playlist URL equals a stored link's URL returns that stored link. Only the two optional
        /// URLs are null-checked.
        /// </summary>
        private com.quadazo.apptoolkit.shared.content.Link get(com.quadazo.apptoolkit.shared.content.Link link)
        {
            if (this.mMap.containsKey(link.getUrl()))
            {
                return (com.quadazo.apptoolkit.shared.content.Link)this.mMap.get(link.getUrl());
            }
            if (link.getPlaylistUrl() != null && this.mMap.containsKey(link.getPlaylistUrl()))
            {
                return (com.quadazo.apptoolkit.shared.content.Link)this.mMap.get(link.getPlaylistUrl());
            }
            if (link.getPageUrl() != null && this.mMap.containsKey(link.getPageUrl()))
            {
                return (com.quadazo.apptoolkit.shared.content.Link)this.mMap.get(link.getPageUrl());
            }
            return null;
        }

        private void save()
        {
            java.io.OutputStreamWriter writer = null;
            try
            {
                writer = new java.io.OutputStreamWriter(new java.io.BufferedOutputStream(new java.io.FileOutputStream(this.mPath)), "UTF-8");
                com.quadazo.apptoolkit.shared.json.stream.DefaultJsonWriter jsonWriter = new com.quadazo.apptoolkit.shared.json.stream.DefaultJsonWriter(writer);
                // Always writes the object layout with an items array, so a file loaded in the
                // bare-array layout is converted on the first save.
                jsonWriter.beginObject();
                jsonWriter.name("items");
                jsonWriter.beginArray();
                // HashMap values come in no defined order, so the item order in the file can
                // differ from the order links were added.
                java.util.Iterator iterator = this.mMap.values().iterator();
                while (iterator.hasNext())
                {
                    com.quadazo.apptoolkit.shared.content.Link link = (com.quadazo.apptoolkit.shared.content.Link)iterator.next();
                    link.writeJson(jsonWriter);
                }

                jsonWriter.endArray();
                jsonWriter.endObject();
                jsonWriter.close();
                writer.close();
            }
            catch (global::java.io.IOException ex)
            {
                // Becomes an unchecked exception, so add and remove throw it after the map has
                // already changed.
                throw new global::java.lang.RuntimeException(ex);
            }
            finally
            {
                // Closes the file on a failure too; closing it again after success does nothing.
                if (writer != null)
                {
                    writer.close();
                }
            }
        }

        public FilesystemPresetStore(string path) : base()
        {
            this.mMap = new global::java.util.HashMap();
            this.mPath = path;

            // A missing or unreadable file leaves the store empty, and so does malformed JSON,
            // keeping any links read before the failure; that file is moved aside to path +
            // ".corrupt", so the next save doesn't overwrite the links after the broken point.
            java.io.FileInputStream input = null;
            try
            {
                try
                {
                    input = new java.io.FileInputStream(this.mPath);
                    com.quadazo.apptoolkit.shared.json.stream.DefaultJsonReader reader = new com.quadazo.apptoolkit.shared.json.stream.DefaultJsonReader(new JavaishToSharedReaderAdapter(new java.io.InputStreamReader(new java.io.BufferedInputStream(input), "UTF-8")));
                    // Accepts two layouts: a bare array of links, or an object whose items key
                    // holds that array; any other keys are skipped.
                    if (reader.peek() == com.quadazo.apptoolkit.shared.json.stream.JsonToken.BEGIN_ARRAY)
                    {
                        reader.beginArray();
                        while (reader.hasNext())
                        {
                            com.quadazo.apptoolkit.shared.content.Link link = com.quadazo.apptoolkit.shared.content.Link.fromJson(reader);
                            this.mMap.put(link.getUrl(), link);
                        }
                        reader.endArray();
                    }
                    else
                    {
                        reader.beginObject();
                        while (reader.hasNext())
                        {
                            string name = reader.nextName();
                            if (name == "items")
                            {
                                reader.beginArray();
                                while (reader.hasNext())
                                {
                                    com.quadazo.apptoolkit.shared.content.Link link = com.quadazo.apptoolkit.shared.content.Link.fromJson(reader);
                                    this.mMap.put(link.getUrl(), link);
                                }
                                reader.endArray();
                            }
                            else
                            {
                                reader.skipValue();
                            }
                        }
                        reader.endObject();
                    }
                    reader.close();
                }
                catch (global::java.io.IOException)
                {
                }
                finally
                {
                    // Closed before a corrupt file is moved aside below.
                    if (input != null)
                    {
                        input.close();
                    }
                }
            }
            catch (JsonDeserializationException)
            {
                new java.io.File(this.mPath).renameTo(new java.io.File(this.mPath + ".corrupt"));
            }
        }

        /// <summary>
        /// Returns the map's live values view, so later add or remove calls show through it.
        /// </summary>
        public java.lang.Iterable getAllLinks()
        {
            return this.mMap.values();
        }

        public bool has(com.quadazo.apptoolkit.shared.content.Link link)
        {
            // Uses the same URL, playlist-URL and page-URL fallback as get, so a link can count as
            // present without its own URL being stored.
            return this.get(link) != null;
        }

        public void add(com.quadazo.apptoolkit.shared.content.Link link)
        {
            // Replaces any stored link with the same URL, then rewrites the whole file.
            this.mMap.put(link.getUrl(), link);
            this.save();
        }

        public void remove(com.quadazo.apptoolkit.shared.content.Link link)
        {
            com.quadazo.apptoolkit.shared.content.Link found = this.get(link);
            if (found != null)
            {
                // Removes by the stored link's URL, which differs from the argument's URL when get
                // matched on the playlist or page URL.
                this.mMap.remove(found.getUrl());
                this.save();
            }
        }
    }
}
