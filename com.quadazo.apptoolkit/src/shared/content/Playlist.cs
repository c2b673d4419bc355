/*
 * Builds an ordered list of playable items from one of three sources: a LinkList, a JSON object
 * read by a streaming reader, or PLS playlist text. The JSON and PLS paths both end in the
 * Link-plus-items constructor, which builds inline detail HTML and related links from the Link
 * when the caller passes none. Items may be flagged as advertisements. "Actual" indices count
 * every item, while "persistent" indices count only non-advertisement items, and the mapping
 * methods rescan the list on each call. removeItem shifts actual indices, so a mapping between the
 * two must be recomputed after it.
 */
using com.quadazo.apptoolkit.shared.json.stream;
using com.quadazo.apptoolkit.shared.util;
using IKVM.Runtime;
using java.io;
using java.lang;
using java.text;
using java.util;

namespace com.quadazo.apptoolkit.shared.content
{
    public sealed class Playlist : Object
    {
        private Link mLink;
        /// <summary>
        /// Set only by the LinkList constructor; null when the playlist is built from an explicit
        /// item collection.
        /// </summary>
        private LinkList mLinkList;
        private ArrayList mItems;
        private bool mShouldAutoPlay;
        private string mPlayerEmbeddedPageUrl;
        private string mInlineDetailHtml;
        private ArrayList mRelatedLinks;
        /// <summary>
        /// Taken as given by the LinkList constructor; the other constructor sets it to -1.
        /// </summary>
        private int mSelectedItemIndex;
        public Playlist(LinkList linkList, bool shouldAutoPlay, int selectedItemIndex)
        {
        	if (linkList == null) throw new IllegalArgumentException("linkList cannot be null");
        	mLinkList = linkList;
        	mLink = linkList.getLink();
        	mItems = new ArrayList();
        	Iterator itemIterator = linkList.getItems().iterator();
        	while (itemIterator.hasNext())
        	{
        		Link link = (Link)itemIterator.next();
        		// Links with neither a recording URL nor a stream-authorization URL are dropped,
        		// so positions in mItems can differ from positions in linkList.getItems().
        		if (link.getRecordingUrl() == null && link.getStreamAuthorizationUrl() == null) continue;
        		mItems.add(new PlaylistItem(link));
        	}
        	mShouldAutoPlay = shouldAutoPlay;
        	mPlayerEmbeddedPageUrl = linkList.getPlayerEmbeddedPageUrl();
        	// This path never builds detail HTML or related links, unlike the collection-based
        	// constructor.
        	mInlineDetailHtml = null;
        	mRelatedLinks = null;
        	mSelectedItemIndex = selectedItemIndex;
        }
        public Playlist(Link link, Collection items, bool shouldAutoPlay, string inlineDetailHtml, Collection relatedLinks)
        {
        	if (items == null) throw new IllegalArgumentException("items cannot be null");
        	mLink = link;
        	mLinkList = null;
        	// link may be null; then the player page URL, detail HTML and related links come only
        	// from the arguments. The items are copied into a new list, so later changes to the
        	// caller's collection do not reach this playlist.
        	mItems = new ArrayList(items);
        	mShouldAutoPlay = shouldAutoPlay;
        	mPlayerEmbeddedPageUrl = link != null ? link.getPlayerEmbeddedPageUrl() : null;
        	// Detail HTML is built only when a link exists and the caller passed null; a
        	// caller-supplied string, even an empty one, is kept as is.
        	if (link != null && inlineDetailHtml == null)
        	{
	            // Each field that is present appends one labelled line ending in <br>. Text fields
	            // go through Html.escape, while the year is appended through toString. The
	            // description goes last, wrapped in a paragraph.
	            inlineDetailHtml = "";
        		if (link.getYear() != null) inlineDetailHtml += "Year: "+link.getYear().toString()+"<br>";
        		if (link.getMpaaRating() != null) inlineDetailHtml += "Rating: "+Html.escape(link.getMpaaRating())+"<br>";
        		if (link.getStars() != null) inlineDetailHtml += "Stars: "+Html.escape(link.getStars())+"<br>";
        		if (link.getCast() != null) inlineDetailHtml += "Cast: "+Html.escape(link.getCast())+"<br>";
        		if (link.getDirector() != null) inlineDetailHtml += "Director: "+Html.escape(link.getDirector())+"<br>";
        		if (link.getDescription() != null) inlineDetailHtml += "<p>"+Html.escape(link.getDescription())+"</p>";
        		// If no field was present, the result falls back to null rather than an empty
        		// string.
        		if (inlineDetailHtml == "") inlineDetailHtml = null;
        	}
        	// Same rule as the detail HTML: built only when a link exists and none were passed.
        	// The built list may be empty but is not null.
        	if (link != null && relatedLinks == null)
        	{
        		relatedLinks = new ArrayList();
        		// Phone and email become tel: and mailto: links, so the label and the target both
        		// carry the raw value.
        		if (link.getPhone() != null) relatedLinks.add(new Link("Phone: "+link.getPhone(), "tel:"+link.getPhone()));
        		if (link.getEmail() != null) relatedLinks.add(new Link("Email: "+link.getEmail(), "mailto:"+link.getEmail()));
        		if (link.getSiteUrl() != null) relatedLinks.add(new Link("Web site", link.getSiteUrl()));
        		if (link.getPageUrl() != null) relatedLinks.add(new Link("Show notes", link.getPageUrl()));
        		if (link.getTrailerLinks() != null)
        		{
        			Iterator trailerIterator = link.getTrailerLinks().iterator();
        			while (trailerIterator.hasNext())
	        		{ 
        				TrailerLink trailerLink = (TrailerLink)trailerIterator.next();
        				// Only trailer types "search" and "video_page" become related links; other
        				// types are skipped. getType() must not return null, because Equals is
        				// called on it.
        				if (trailerLink.getType().Equals("search"))
        					relatedLinks.add(new Link("Search for a trailer on "+trailerLink.getSourceName(), trailerLink.getUrl()));
        				else if (trailerLink.getType().Equals("video_page"))
        					relatedLinks.add(new Link("View trailer from "+trailerLink.getSourceName(), trailerLink.getUrl()));
	        		}
        		}
        	}
        	mInlineDetailHtml = inlineDetailHtml;
        	// Copies the related links into a new list; null stays null.
        	mRelatedLinks = relatedLinks == null ? null : new ArrayList(relatedLinks);
            // Always -1 for playlists from this constructor, which includes every playlist made by
            // fromJson and fromPls.
            mSelectedItemIndex = -1;
        }
        /// <summary>
        /// Reads one JSON object. autoPlay defaults to true and the other values default to null,
        /// and unknown keys are skipped. If the object has no "items" key, items stays null and the
        /// constructor throws IllegalArgumentException. A repeated "items" or "relatedLinks" key
        /// replaces the earlier list, because a fresh list is created each time.
        /// </summary>
        public static Playlist fromJson(JsonReader /* throws IOException */ in_, Link link)
        {
        	ArrayList items = null;
            bool shouldAutoPlay = true;
            string inlineDetailHtml = null;
            ArrayList relatedLinks = null;
            in_.beginObject();
            while (in_.hasNext())
            {
                string name = in_.nextName();
                if (name.Equals("items"))
                {
                	in_.beginArray();
                	items = new ArrayList();
                	while (in_.hasNext())
                	{
                		items.add(PlaylistItem.fromJson(in_));
                	}
                	in_.endArray();
                }
                else if (name.Equals("autoPlay"))
                {
                	shouldAutoPlay = in_.nextBoolean();
                }
                else if (name.Equals("inlineDetailHTML"))
                {
                	inlineDetailHtml = in_.nextString();
                }
                else if (name.Equals("relatedLinks"))
                {
                	in_.beginArray();
                	relatedLinks = new ArrayList();
                	while (in_.hasNext())
                	{
                		relatedLinks.add(Link.fromJson(in_));
                	}
                	in_.endArray();
                }
                else
                {
                	in_.skipValue();
                }
            }
            in_.endObject();
            return new Playlist(link, items, shouldAutoPlay, inlineDetailHtml, relatedLinks);
        }
        /// <summary>
        /// Each PLS entry becomes a non-advertisement URL item with no playback-position URL.
        /// Without a [playlist] header the entry count is -1, the loop does not run, and the
        /// playlist is empty. An entry with no matching File line gets the literal URL "undefined".
        /// </summary>
        public static Playlist fromPls(string pls, Link link)
        {
        	plsPlaylistParseUtility utility = new plsPlaylistParseUtility(pls);
        	ArrayList items = new ArrayList();
        	for (int i = 0; i < utility.getNumberOfEntries(); i++)
        	{
        		items.add(new PlaylistItem(utility.getFileAtIndex(i), false, null));
        	}
        	return new Playlist(link, items, true, null, null);
        }
        /// <summary>
        /// Throws IndexOutOfBoundsException for an index outside 0 to size-1.
        /// </summary>
        public PlaylistItem getItemAtActualIndex(int actualIndex)
        {
        	return (PlaylistItem)mItems.get(actualIndex);
        }
        public LinkList getLinkList() 
        {
        	return mLinkList;
        }
        public Link getLink()
        {
        	return mLink;
        }
        public int getNumberOfItems()
        {
        	return mItems.size();
        }
        /// <summary>
        /// Counts the non-advertisement items in positions 0 to actualIndex, then subtracts one.
        /// For example, with [ad, song, ad, song], index 3 gives 1, index 2 gives 0 (the preceding
        /// song), and index 0 gives -1.
        /// </summary>
        public int getPersistentIndexFor(int actualIndex)
        {
        	int persistentIndex = -1;
        	for (int i = 0; i <= actualIndex; i++)
        	{
        		if (!getItemAtActualIndex(i).isAdvertisement()) persistentIndex += 1;
        	}
        	return persistentIndex;
        }
        public int getNumberOfNonAdItems()
        {
        	int numberOfNonAdItems = 0;
        	for (int i = 0; i < getNumberOfItems(); i++)
        	{
        		if (!getItemAtActualIndex(i).isAdvertisement()) numberOfNonAdItems += 1;
        	}
        	return numberOfNonAdItems;
        }
        public PlaylistItem getItemAtPersistentIndex(int persistentIndex)
        {
        	return getItemAtActualIndex(getActualIndexFor(persistentIndex));
        }
        /// <summary>
        /// Walks the non-advertisement items and returns the actual position of the
        /// persistentIndex-th one. For example, with [ad, song, ad, song], persistent index 1 gives
        /// 3. It returns -1 when out of range, and then getItemAtPersistentIndex calls get(-1),
        /// which throws.
        /// </summary>
        public int getActualIndexFor(int persistentIndex)
        {
        	int currentIndex = -1;
        	for (int i = 0; i < getNumberOfItems(); i++)
        	{
        		if (!getItemAtActualIndex(i).isAdvertisement())
        		{
        			currentIndex += 1;
        			if (currentIndex == persistentIndex) return i;
        		}
        	}
        	return -1;
        }
        /// <summary>
        /// Every later item moves down one actual index.
        /// </summary>
        public void removeItem(int actualIndex)
        {
        	mItems.remove(actualIndex);
        }
        public bool shouldAutoPlay()
        {
        	return mShouldAutoPlay;
        }
        public string getPlayerEmbeddedPageUrl()
        {
        	return mPlayerEmbeddedPageUrl;
        }
        public string getInlineDetailHtml()
        {
        	return mInlineDetailHtml;
        }
        /// <summary>
        /// Returns the internal list itself, not a copy. It is null for playlists built from a
        /// LinkList.
        /// </summary>
        public Collection getRelatedLinks()
        {
        	return mRelatedLinks;
        }
        public int getSelectedItemIndex()
        {
        	return mSelectedItemIndex;
        }
    }
    
    /// <summary>
    /// An item holds either a direct URL or a Link. The URL constructor leaves the link null and
    /// the Link constructor leaves the URL null, so callers must check which one is set.
    /// </summary>
    public sealed class PlaylistItem : Object
    {
        private string mUrl;
        private Link mLink;
        private bool mIsAdvertisement;
        private string mPlaybackPositionUrl;
        public PlaylistItem(string url, bool isAdvertisement, string playbackPositionUrl)
        {
        	if (url == null) throw new IllegalArgumentException("url cannot be null");
            mUrl = url;
            mLink = null;
            mIsAdvertisement = isAdvertisement;
            mPlaybackPositionUrl = playbackPositionUrl;
        }
        public PlaylistItem(Link link)
        {
        	if (link == null) throw new IllegalArgumentException("link cannot be null");
            mUrl = null;
            mLink = link;
            mIsAdvertisement = false;
            // Link-based items are never advertisements and take their playback position from the
            // link.
            mPlaybackPositionUrl = link.getPlaybackPositionUrl();
        }
        public Link getLink()
        {
            return mLink;
        }
        public string getPlaybackPositionUrl()
        {
            return mPlaybackPositionUrl;
        }
        public string getUrl()
        {
            return mUrl;
        }
        public bool isAdvertisement()
        {
            return mIsAdvertisement;
        }
        /// <summary>
        /// Accepts both "isAdvertisement" and "is_advertisement", and playback_position_url may be
        /// JSON null. If "url" is absent, the constructor throws IllegalArgumentException.
        /// </summary>
        public static PlaylistItem fromJson(JsonReader /* throws IOException */ in_)
        {
            in_.beginObject();
            string url = null;
            bool isAdvertisement = false;
            string playbackPositionUrl = null;
            while (in_.hasNext())
            {
                string name = in_.nextName();
                if (name.Equals("url"))
                {
                    url = in_.nextString();
                }
                else if (name.Equals("isAdvertisement") || name.Equals("is_advertisement"))
                {
                    isAdvertisement = in_.nextBoolean();
                }
                else if (name.Equals("playback_position_url"))
                {
                	if (in_.peek() == JsonToken.NULL)
                    {
                        in_.nextNull();
                        playbackPositionUrl = null;
                    }
                    else
                    {
                        playbackPositionUrl = in_.nextString();
                    }
                }
                else
                {
                    in_.skipValue();
                }
            }
            in_.endObject();
            return new PlaylistItem(url, isAdvertisement, playbackPositionUrl);
        }
    }
    
    /// <summary>
    /// Parses PLS text line by line. The first line after trimming must be [playlist], matched
    /// case-insensitively; otherwise the entry count stays -1 and the File and Length arrays stay
    /// null.
    /// </summary>
    public class plsPlaylistParseUtility : Object
    {
        private int NumberOfEntries;
        private string[] File;
        private int[] Length;
        private string[] pls_Data;
        private const string tag = "PLS File";

        public plsPlaylistParseUtility(string plsAsTxt)
        {
            this.NumberOfEntries = -1;
            this.pls_Data = splitStringToLines(plsAsTxt);
        	    
            if (string.Equals(this.pls_Data[0], "[playlist]", System.StringComparison.OrdinalIgnoreCase))
            {
            	for (int i = 0; i < this.pls_Data.Length; i++)
            	{
            		// Keys match case-insensitively because the line is lowercased, and the last
            		// NumberOfEntries line wins. A line with no '=' makes index [1] throw, and a
            		// non-numeric value throws NumberFormatException.
            		if (this.pls_Data[i].ToLower().StartsWith("numberofentries", System.StringComparison.Ordinal))
        			{
        				this.NumberOfEntries = Integer.valueOf(this.pls_Data[i].Split(new char[] { '=' }, 2)[1]).intValue();
        			}
            	}
            	
                if (this.NumberOfEntries == -1)
                {
                	// With no NumberOfEntries line, the count is the number of File lines that
                	// contain '='.
                	this.NumberOfEntries = getManualFileNum();
                }

                // Caps the count at the number of lines, so a claimed count far above the file
                // size cannot size the arrays beyond it.
                if (this.NumberOfEntries > this.pls_Data.Length)
                {
                	this.NumberOfEntries = this.pls_Data.Length;
                }

                if (this.NumberOfEntries > 0)
                {
                    this.File = new string[this.NumberOfEntries];
                    this.Length = new int[this.NumberOfEntries];

                	for (int i = 0; i < this.NumberOfEntries; i++)
                	{
                        // PLS keys are numbered from 1, so slot i reads File{i+1} and Length{i+1}.
                        this.File[i] = getFileUrl(i + 1);
                        this.Length[i] = getFileLen(i + 1);
                	}
                }
            }
        }
        public virtual int getNumberOfEntries() 
        {
            return this.NumberOfEntries;
        }
        public virtual string getFileAtIndex(int index)
        {
            return this.File[index];
        }
        private string[] splitStringToLines(string text)
        {
        	return text.Replace("\r\n", "\n").Replace("\r", "\n").Trim().Split('\n');
        }
        private int getManualFileNum()
        {
            int numEntries = 0;

            for (int i = 0; i < this.pls_Data.Length; i++)
            {
                // Counts lines that begin with "file" and contain an '=' separator.
                if ((this.pls_Data[i].ToLower().StartsWith("file", System.StringComparison.Ordinal)) && (this.pls_Data[i].Split(new char[] { '=' }, 2).Length == 2))
                {
                    numEntries++;
                }
            }

            return numEntries;
        }
        private string getFileUrl(int entryNumber)
        {
            for (int i = 0; i < this.pls_Data.Length; i++)
            {
                // The '=' in the prefix keeps "file1=" from matching a "file10=" line.
                if (this.pls_Data[i].ToLower().StartsWith("file" + Integer.toString(entryNumber) + "=", System.StringComparison.Ordinal))
                {
                    return this.pls_Data[i].Split(new char[] { '=' }, 2)[1];
                }
            }

            return "undefined";
        }
        private int getFileLen(int entryNumber)
        {
            for (int i = 0; i < this.pls_Data.Length; i++)
            {
                if (this.pls_Data[i].ToLower().StartsWith("length" + Integer.toString(entryNumber) + "=", System.StringComparison.Ordinal))
                {
                    return Integer.valueOf(this.pls_Data[i].Split(new char[] { '=' }, 2)[1]).intValue();
                }
            }

            // Returns -1 when no Length line exists for the entry.
            return -1;
        }
        public virtual int getLengthAtIndex(int index)
        {
            return this.Length[index];
        }
    }
}
