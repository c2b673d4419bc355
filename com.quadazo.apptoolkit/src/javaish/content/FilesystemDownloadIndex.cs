/*
 * Keeps an in-memory map from link URL to Link, loaded once from a JSON index file and written
 * back only by commit, next to a directory of mp3 audio files named per link. Lookups first try a
 * link's URL and then its page URL. Every audio-file method first swaps the caller's link for the
 * stored one, so a stored daisy content id decides the file name. put and remove change only the
 * map until commit rewrites the whole index file. The corrupt flag is set while loading and
 * cleared by a successful commit.
 */
namespace com.quadazo.apptoolkit.javaish.content
{
    using System.Runtime.CompilerServices;

    using IKVM.Attributes;

    using global::com.quadazo.apptoolkit.javaish.io;
    using global::com.quadazo.apptoolkit.shared.content;
    using global::com.quadazo.apptoolkit.shared.json.exception;
    using global::com.quadazo.apptoolkit.shared.json.stream;
    using global::com.quadazo.apptoolkit.shared.util;
    using global::java.io;
    using global::java.lang;
    using global::java.util;

    /// <summary>
    /// A filesystem-based download index
    /// 
    /// Uses a directory and a JSON layout file.
    /// 
    /// Audio files are stored with the mp3 extension.
    /// 
    /// Audio file names are the MD5 hash of the link
    /// URL, unless the link has a daisy content id
    /// listed, in which case the content id is used.
    /// </summary>
    public sealed class FilesystemDownloadIndex : java.lang.Object, DownloadIndex
    {
        /// <summary>
        /// Path of the JSON index, read by the constructor and rewritten in full by commit.
        /// </summary>
        private string mIndexPath;
        /// <summary>
        /// Directory holding the audio files; names inside it come from getAudioFile.
        /// </summary>
        private string mAudioDirectoryPath;

        /// <summary>
        /// Keyed only by each stored link's URL, so a page-URL match in get succeeds only when some
        /// stored link's URL equals the queried page URL.
        /// </summary>
        [SignatureAttribute("Ljava/util/HashMap<Ljava/lang/String;Lcom/quadazo/apptoolkit/shared/content/Link;>;")]
        private HashMap mMap;

        /// <summary>
        /// True when the index file failed to parse; stays true until a commit succeeds.
        /// </summary>
        private bool mCorrupt;

        [LineNumberTableAttribute(new byte[] { 
        31, 115, 151, 123, 151
    })]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Link @get(Link link)
        {
            // An exact URL match wins, and the page URL is a fallback tried only when it is
            // non-null. Example: a query with URL u2 and page URL p finds the entry stored under
            // key p when no key u2 exists.
            if (this.mMap.containsKey(link.getUrl()))
            {
                return (Link)this.mMap.@get(link.getUrl());
            }
            if (link.getPageUrl() != null && this.mMap.containsKey(link.getPageUrl()))
            {
                return (Link)this.mMap.@get(link.getPageUrl());
            }
            return null;
        }

        [LineNumberTableAttribute(new byte[] { 
        78, 104, 99, 131, 104, 159, 24
    })]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public File getAudioFile(Link link)
        {
            // The caller's link may lack the daisy content id that the stored copy carries, which
            // would give an MD5 name instead of the content-id name.
            Link link2 = this.@get(link);
            if (link2 != null)
            {
                link = link2;
            }
            // Example: a link with content id abc maps to abc.mp3 in the audio directory; without
            // one, the name is the MD5 of the URL plus .mp3. The file need not exist yet.
            if (link.getDaisyContentId() == null)
            {
                return new File(this.mAudioDirectoryPath, new StringBuilder()
                    .append(MD5.md5(link.getUrl()))
                    .append(".mp3")
                    .toString());
            }
            return new File(this.mAudioDirectoryPath, new StringBuilder()
                .append(link.getDaisyContentId())
                .append(".mp3")
                .toString());
        }

        [LineNumberTableAttribute(new byte[] { 
        159, 175, 232, 60, 107, 199, 103, 135, 113, 99, 133, 127, 1, 102, 107, 103, 
        109, 102, 104, 104, 117, 98, 136, 134, 101, 102, 215, 226, 61, 161, 2, 97, 
        135
    })]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FilesystemDownloadIndex(string indexPath, string audioDirectoryPath)
        {
            this.mMap = new HashMap();
            this.mCorrupt = false;
            this.mIndexPath = indexPath;
            this.mAudioDirectoryPath = audioDirectoryPath;
            // The inner handler swallows IOException. A JsonDeserializationException reaching the
            // outer handler marks the index corrupt, and items parsed before it stay in the map.
            // The file is closed on every path.
            FileInputStream fileInputStream = null;
            try
            {
                try
                {
                    fileInputStream = new FileInputStream(
                        this.mIndexPath);
                    // The file is read as UTF-8 text through a buffer, and the expected shape is
                    // an object whose items key holds an array of links.
                    DefaultJsonReader jsonReader = new DefaultJsonReader(new JavaishToSharedReaderAdapter(new InputStreamReader(new BufferedInputStream(fileInputStream), "UTF-8")));
                    jsonReader.beginObject();
                    while (jsonReader.hasNext())
                    {
                        string name = jsonReader.nextName();
                        // Keys other than items are skipped, so extra fields do not stop loading.
                        if (String.instancehelper_equals(name, "items"))
                        {
                            jsonReader.beginArray();
                            while (jsonReader.hasNext())
                            {
                                Link link = Link.fromJson(jsonReader);
                                // A repeated URL replaces the earlier entry, so the last
                                // occurrence in the file wins.
                                this.mMap.put(link.getUrl(), link);
                            }
                            jsonReader.endArray();
                        }
                        else
                        {
                            jsonReader.skipValue();
                        }
                    }
                    jsonReader.endObject();
                    jsonReader.close();
                }
                catch (IOException)
                { }
            }
            catch (JsonDeserializationException)
            {
                this.mCorrupt = true;
            }
            finally
            {
                if (fileInputStream != null)
                {
                    fileInputStream.close();
                }
            }
        }

        public bool isCorrupt()
        {
            return this.mCorrupt;
        }

        [LineNumberTableAttribute((ushort)71)]
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SignatureAttribute("()Ljava/lang/Iterable<Lcom/quadazo/apptoolkit/shared/content/Link;>;")]
        public Iterable getAllLinks()
        {
            // Returns the map's live values view, so later put or remove calls show through it;
            // the order follows the HashMap, not insertion.
            return this.mMap.values();
        }

        [LineNumberTableAttribute((ushort)76)]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool has(Link link)
        {
            // Uses the same URL-then-page-URL matching as get.
            return this.@get(link) != null;
        }

        [LineNumberTableAttribute(new byte[] { 
        43, 127, 1, 103, 103, 108, 103, 127, 6, 103, 98, 103, 103, 102, 186, 2, 
        98, 141, 103
    })]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void commit()
        {
            OutputStreamWriter outputStreamWriter = null;
            try
            {
                // FileOutputStream replaces the file's contents, so each commit writes the whole
                // map anew rather than appending.
                outputStreamWriter = new OutputStreamWriter(
                    new BufferedOutputStream(new FileOutputStream(this.mIndexPath)),
                    "UTF-8");
                DefaultJsonWriter jsonWriter = new DefaultJsonWriter(
                    outputStreamWriter);
                jsonWriter.beginObject();
                jsonWriter.name("items");
                jsonWriter.beginArray();
                // Entries are written in HashMap iteration order, which may differ from the order
                // of put calls.
                Iterator enumerator = this.mMap.values().iterator();
                while (true)
                {
                    if (!enumerator.hasNext())
                    {
                        break;
                    }
                    Link link = (Link)enumerator.next();
                    link.writeJson(jsonWriter);
                }
                jsonWriter.endArray();
                jsonWriter.endObject();
                jsonWriter.close();
                outputStreamWriter.close();
            }
            catch (IOException ex)
            {
                // An IOException surfaces as an unchecked RuntimeException, and the corrupt flag
                // is then left as it was.
                throw new RuntimeException(ex);
            }
            finally
            {
                // Closes the file on a failure too; closing it again after success does nothing.
                if (outputStreamWriter != null)
                {
                    outputStreamWriter.close();
                }
            }
            // Reached only when writing succeeded, since any IOException was rethrown above.
            this.mCorrupt = false;
        }

        [LineNumberTableAttribute(new byte[] { 
        63, 115
    })]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void put(Link link)
        {
            // Overwrites any stored link with the same URL; nothing reaches disk until commit.
            this.mMap.put(link.getUrl(), link);
        }

        [LineNumberTableAttribute(new byte[] { 
        68, 104, 99, 131, 115, 146
    })]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void remove(Link link)
        {
            // Resolving first lets a link found by its page URL remove the stored entry under that
            // entry's own URL key.
            Link link2 = this.@get(link);
            if (link2 != null)
            {
                link = link2;
            }
            // The audio file is left in place; removeAudioFile deletes it separately.
            if (this.mMap.containsKey(link.getUrl()))
            {
                this.mMap.remove(link.getUrl());
            }
        }

        [LineNumberTableAttribute(new byte[] { 
        96, 104, 99, 131, 104, 104, 135
    })]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void removeAudioFile(Link link)
        {
            Link link2 = this.@get(link);
            if (link2 != null)
            {
                link = link2;
            }
            // getAudioFile resolves the link again itself, so the file name matches the one
            // audioFileExists and getAudioFileSize use.
            File audioFile = this.getAudioFile(link);
            // Only an existing file is deleted; a missing one is not treated as an error.
            if (audioFile.exists())
            {
                audioFile.delete();
            }
        }

        [LineNumberTableAttribute(new byte[] { 
        108, 104, 99, 131, 104
    })]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool audioFileExists(Link link)
        {
            Link link2 = this.@get(link);
            if (link2 != null)
            {
                link = link2;
            }
            File audioFile = this.getAudioFile(link);
            return audioFile.exists();
        }

        [LineNumberTableAttribute(new byte[] { 
        118, 104, 99, 131, 104
    })]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public long getAudioFileSize(Link link)
        {
            Link link2 = this.@get(link);
            if (link2 != null)
            {
                link = link2;
            }
            File audioFile = this.getAudioFile(link);
            // java.io.File.length returns 0 for a missing file, so a size of 0 does not prove the
            // file exists.
            return audioFile.length();
        }

        [LineNumberTableAttribute((ushort)141)]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string getAudioFileUrl(Link link)
        {
            return new StringBuilder()
                .append("file://")
                .append(
                    String.instancehelper_replace(this.getAudioFile(link).getAbsolutePath(), 
                    '\\', 
                    '/'))
                .toString();
        }
    }
}
