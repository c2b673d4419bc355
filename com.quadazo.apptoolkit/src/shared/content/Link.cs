/*
 * Holds one content item's name, URLs and metadata. fromJson loads it and writeJson saves it under
 * matching keys, so a written Link reads back with the same fields. fromJson fills a blank Link
 * key by key. Variants come from the with* methods and usingStandaloneName, which each change a
 * shallow MemberwiseClone. Because the clone is shallow, the sets, lists and DownloadAuthorization
 * stay shared between a Link and every copy made from it. isDownloadable and
 * getDownloadAuthorizationInstanceUrl only read fields and never change the instance.
 */
namespace com.quadazo.apptoolkit.shared.content
{
	using JsonWritable = com.quadazo.apptoolkit.shared.json.stream.JsonWritable;
	using JsonWriter = com.quadazo.apptoolkit.shared.json.stream.JsonWriter;
	using JsonReader = com.quadazo.apptoolkit.shared.json.stream.JsonReader;
	using JsonToken = com.quadazo.apptoolkit.shared.json.stream.JsonToken;

	/// <summary>
	/// An immutable list item: a name, a URL and whatever the service tells about what is behind
	/// it. Every with* method returns a changed copy. Null means absent, and a download size of -1
	/// means unknown.
	/// </summary>
	[System.Serializable]
	[IKVM.Attributes.Implements(new string[] { "java.io.Serializable", "com.quadazo.apptoolkit.shared.json.stream.JsonWritable" })]
	public sealed class Link : java.lang.Object, java.io.Serializable.__Interface, JsonWritable
	{
		private string mName;
		private string mUrl;
		private string mType;
		private string mSectionName;
		private string mStandaloneName;
		private string mParentCategoryUrl;
		private string mPlaylistUrl;
		private string mRecordingUrl;
		private string mStreamAuthorizationUrl;
		// The URL where a protected item's download authorization is requested; isDownloadable
		// requires it whenever mDaisyContentId is set.
		private string mDownloadAuthorizationUrl;
		// The authorization actually attached, set from JSON or by withDownloadAuthorization, and
		// written back as a nested object.
		private DownloadAuthorization mDownloadAuthorization;
		private string mDownloadUrl;
		private long mDownloadSize = -1;
		private string mDaisyContentId;
		private string mUserKeyUrl;
		private string mBodyUrl;
		private string mPageUrl;
		private string mPlaybackPositionUrl;
		private string mPlayerEmbeddedPageUrl;
		private string mShareUrl;
		private string mShareMessage;
		private string mAverageUserRating;
		private string mUserRatingUrl;
		private string mPdsyncParameters;
		// fromJson reads this into a HashSet, so duplicate entries collapse and the written order
		// may differ from the order read; for example ["x","x"] reads back as one element.
		private java.util.Set mPdsyncSupportedProducts;
		private string mSiteUrl;
		private string mPhone;
		private string mEmail;
		private string mMpaaRating;
		private string mStars;
		private string mCast;
		private string mDirector;
		private string mDescription;
		// Boxed so that a missing "year" stays null instead of reading as 0.
		private java.lang.Integer mYear;
		// Both advertisement lists hold strings in JSON array order. Null means the key was
		// absent, while an empty list is written as [] and reads back empty.
		private java.util.List mLeadingAdvertisementUrls;
		private java.util.List mTrailingAdvertisementUrls;
		// Holds TrailerLink objects, each written and read by TrailerLink's own JSON methods.
		private java.util.List mTrailerLinks;

		public Link(string name, string url) : this(name, url, null)
		{
		}

		// Only name, URL and type are set here. Every other field stays null, and the download
		// size stays -1, until fromJson or a with* copy fills it.
		public Link(string name, string url, string type)
		{
			mName = name;
			mUrl = url;
			mType = type;
		}

		public string getName() { return mName; }
		public string getUrl() { return mUrl; }
		public string getType() { return mType; }
		public string getSectionName() { return mSectionName; }
		public string getParentCategoryUrl() { return mParentCategoryUrl; }
		public string getPlaylistUrl() { return mPlaylistUrl; }
		public string getRecordingUrl() { return mRecordingUrl; }
		public string getStreamAuthorizationUrl() { return mStreamAuthorizationUrl; }
		public string getDownloadAuthorizationUrl() { return mDownloadAuthorizationUrl; }
		public DownloadAuthorization getDownloadAuthorization() { return mDownloadAuthorization; }
		public string getDownloadUrl() { return mDownloadUrl; }
		public long getDownloadSize() { return mDownloadSize; }
		public string getDaisyContentId() { return mDaisyContentId; }
		public string getUserKeyUrl() { return mUserKeyUrl; }
		public string getBodyUrl() { return mBodyUrl; }
		public string getPageUrl() { return mPageUrl; }
		public string getPlaybackPositionUrl() { return mPlaybackPositionUrl; }
		public string getPlayerEmbeddedPageUrl() { return mPlayerEmbeddedPageUrl; }
		public string getShareUrl() { return mShareUrl; }
		public string getShareMessage() { return mShareMessage; }
		public string getSiteUrl() { return mSiteUrl; }
		public string getPhone() { return mPhone; }
		public string getEmail() { return mEmail; }
		public string getMpaaRating() { return mMpaaRating; }
		public string getStars() { return mStars; }
		public string getCast() { return mCast; }
		public string getDirector() { return mDirector; }
		public string getDescription() { return mDescription; }
		public java.lang.Integer getYear() { return mYear; }
		public java.util.List getLeadingAdvertisementUrls() { return mLeadingAdvertisementUrls; }
		public java.util.List getTrailingAdvertisementUrls() { return mTrailingAdvertisementUrls; }
		public java.util.List getTrailerLinks() { return mTrailerLinks; }

		/// <summary>
		/// The per-download authorization id: the URL of the authorization this link was given.
		/// </summary>
		public string getDownloadAuthorizationInstanceUrl()
		{
			return mDownloadAuthorization == null ? null : mDownloadAuthorization.getUrl();
		}

		/// <summary>
		/// Follows the paths RecordingDownload.start takes: an unprotected item downloads its
		/// recording, a protected one (with a content id) needs a download authorization URL.
		/// </summary>
		public bool isDownloadable()
		{
			// For example, with no content id and a recording URL this is true. Once
			// mDaisyContentId is set the recording URL no longer counts, and the result is false
			// until a download authorization URL is present.
			return mDaisyContentId == null ? mRecordingUrl != null : mDownloadAuthorizationUrl != null;
		}

		// Shallow: strings are immutable, but the set, the lists and the DownloadAuthorization are
		// the same objects in the original and the copy, so a change to one of them through a
		// getter shows in both.
		private Link copy()
		{
			return (Link)MemberwiseClone();
		}

		// Each with* method leaves this Link unchanged. Passing null clears the field in the copy,
		// and writeJson then omits its key.
		public Link withParentCategoryUrl(string value) { Link l = copy(); l.mParentCategoryUrl = value; return l; }
		public Link withShareUrl(string value) { Link l = copy(); l.mShareUrl = value; return l; }
		public Link withShareMessage(string value) { Link l = copy(); l.mShareMessage = value; return l; }
		public Link withAverageUserRating(string value) { Link l = copy(); l.mAverageUserRating = value; return l; }
		public Link withUserRatingUrl(string value) { Link l = copy(); l.mUserRatingUrl = value; return l; }
		public Link withPdsyncParameters(string value) { Link l = copy(); l.mPdsyncParameters = value; return l; }
		public Link withPdsyncSupportedProducts(java.util.Set value) { Link l = copy(); l.mPdsyncSupportedProducts = value; return l; }
		public Link withStandaloneName(string value) { Link l = copy(); l.mStandaloneName = value; return l; }
		public Link withDownloadAuthorization(DownloadAuthorization value) { Link l = copy(); l.mDownloadAuthorization = value; return l; }
		public Link withDownloadUrl(string value) { Link l = copy(); l.mDownloadUrl = value; return l; }

		/// <summary>
		/// A copy named by the standalone name, for use outside the link's section; the link itself
		/// when it has none.
		/// </summary>
		public Link usingStandaloneName()
		{
			if (mStandaloneName == null)
			{
				return this;
			}
			// Only the name changes and mStandaloneName is kept, so calling this again on the
			// result gives the same name.
			Link l = copy();
			l.mName = mStandaloneName;
			return l;
		}

		// Nothing is written for null, so absent fields leave no key and fromJson keeps them at
		// their defaults.
		private static void write(JsonWriter @out, string name, string value)
		{
			if (value != null)
			{
				@out.name(name);
				@out.value(value);
			}
		}

		// Each element is cast to string, so the collection must hold only strings. A null
		// collection writes nothing, while an empty one writes [].
		private static void write(JsonWriter @out, string name, java.util.Collection strings)
		{
			if (strings != null)
			{
				@out.name(name);
				@out.beginArray();
				java.util.Iterator it = strings.iterator();
				while (it.hasNext())
				{
					@out.value((string)it.next());
				}
				@out.endArray();
			}
		}

		/// <summary>
		/// Writes every field that is set under the keys fromJson reads.
		/// </summary>
		public void writeJson(JsonWriter @out)
		{
			// Keys go out in a fixed order, but fromJson dispatches on each name, so reading does
			// not depend on that order.
			@out.beginObject();
			write(@out, "name", mName);
			write(@out, "url", mUrl);
			write(@out, "type", mType);
			write(@out, "section_name", mSectionName);
			write(@out, "standalone_name", mStandaloneName);
			write(@out, "parent_category_url", mParentCategoryUrl);
			write(@out, "playlist_url", mPlaylistUrl);
			write(@out, "recording_url", mRecordingUrl);
			write(@out, "stream_authorization_url", mStreamAuthorizationUrl);
			write(@out, "download_authorization_url", mDownloadAuthorizationUrl);
			// The nested authorization writes its own object as the value of this key.
			if (mDownloadAuthorization != null)
			{
				@out.name("download_authorization");
				mDownloadAuthorization.writeJson(@out);
			}
			write(@out, "download_url", mDownloadUrl);
			// -1 is the unknown marker and is left out, so reading back restores -1 from the field
			// default; a size of 0 is still written.
			if (mDownloadSize != -1)
			{
				@out.name("download_size");
				@out.value(mDownloadSize);
			}
			write(@out, "daisy_content_id", mDaisyContentId);
			write(@out, "user_key_url", mUserKeyUrl);
			write(@out, "body_url", mBodyUrl);
			write(@out, "page_url", mPageUrl);
			write(@out, "playback_position_url", mPlaybackPositionUrl);
			write(@out, "player_embedded_page_url", mPlayerEmbeddedPageUrl);
			write(@out, "share_url", mShareUrl);
			write(@out, "share_message", mShareMessage);
			write(@out, "average_user_rating", mAverageUserRating);
			write(@out, "user_rating_url", mUserRatingUrl);
			write(@out, "pdsync_parameters", mPdsyncParameters);
			write(@out, "pdsync_supported_products", mPdsyncSupportedProducts);
			write(@out, "site_url", mSiteUrl);
			write(@out, "phone", mPhone);
			write(@out, "email", mEmail);
			write(@out, "mpaa_rating", mMpaaRating);
			write(@out, "stars", mStars);
			write(@out, "cast", mCast);
			write(@out, "director", mDirector);
			write(@out, "description", mDescription);
			// Written as a whole number; fromJson reads it with nextInt, so every int value
			// written here reads back unchanged.
			if (mYear != null)
			{
				@out.name("year");
				@out.value((long)mYear.intValue());
			}
			write(@out, "leading_advertisement_urls", mLeadingAdvertisementUrls);
			write(@out, "trailing_advertisement_urls", mTrailingAdvertisementUrls);
			if (mTrailerLinks != null)
			{
				@out.name("trailer_links");
				@out.beginArray();
				java.util.Iterator it = mTrailerLinks.iterator();
				while (it.hasNext())
				{
					((TrailerLink)it.next()).writeJson(@out);
				}
				@out.endArray();
			}
			@out.endObject();
		}

		// Consumes one JSON array into the given collection and returns that same collection, so
		// callers cast it back to what they passed. With DefaultJsonReader, number elements come
		// back as their text and a null element throws, because fromJson checks for null only
		// directly under a key.
		private static java.util.Collection readStrings(JsonReader @in, java.util.Collection into)
		{
			@in.beginArray();
			while (@in.hasNext())
			{
				into.add(@in.nextString());
			}
			@in.endArray();
			return into;
		}

		/// <summary>
		/// Reads one object. "title" is taken as "name", a JSON null as an absent value, and
		/// unknown keys are skipped.
		/// </summary>
		public static Link fromJson(JsonReader @in)
		{
			Link l = new Link(null, null);
			@in.beginObject();
			while (@in.hasNext())
			{
				string name = @in.nextName();
				// Checked before the switch, so a JSON null is skipped for every key, known or
				// not, and never overwrites a value that an earlier duplicate key set.
				if (@in.peek() == JsonToken.NULL)
				{
					@in.nextNull();
					continue;
				}
				switch (name)
				{
				// Both keys set the same field, so when an object has both the later one wins; for
				// example {"title":"A","name":"B"} gives the name B.
				case "name": case "title": l.mName = @in.nextString(); break;
				case "url": l.mUrl = @in.nextString(); break;
				case "type": l.mType = @in.nextString(); break;
				case "section_name": l.mSectionName = @in.nextString(); break;
				case "standalone_name": l.mStandaloneName = @in.nextString(); break;
				case "parent_category_url": l.mParentCategoryUrl = @in.nextString(); break;
				case "playlist_url": l.mPlaylistUrl = @in.nextString(); break;
				case "recording_url": l.mRecordingUrl = @in.nextString(); break;
				case "stream_authorization_url": l.mStreamAuthorizationUrl = @in.nextString(); break;
				case "download_authorization_url": l.mDownloadAuthorizationUrl = @in.nextString(); break;
				case "download_authorization": l.mDownloadAuthorization = DownloadAuthorization.fromJson(@in); break;
				case "download_url": l.mDownloadUrl = @in.nextString(); break;
				// With DefaultJsonReader an integral value in exponent form is accepted: 1.0e3
				// gives 1000, while 12.5 throws.
				case "download_size": l.mDownloadSize = @in.nextLong(); break;
				case "daisy_content_id": l.mDaisyContentId = @in.nextString(); break;
				case "user_key_url": l.mUserKeyUrl = @in.nextString(); break;
				case "body_url": l.mBodyUrl = @in.nextString(); break;
				case "page_url": l.mPageUrl = @in.nextString(); break;
				case "playback_position_url": l.mPlaybackPositionUrl = @in.nextString(); break;
				case "player_embedded_page_url": l.mPlayerEmbeddedPageUrl = @in.nextString(); break;
				case "share_url": l.mShareUrl = @in.nextString(); break;
				case "share_message": l.mShareMessage = @in.nextString(); break;
				case "average_user_rating": l.mAverageUserRating = @in.nextString(); break;
				case "user_rating_url": l.mUserRatingUrl = @in.nextString(); break;
				case "pdsync_parameters": l.mPdsyncParameters = @in.nextString(); break;
				case "pdsync_supported_products": l.mPdsyncSupportedProducts = (java.util.Set)readStrings(@in, new java.util.HashSet()); break;
				case "site_url": l.mSiteUrl = @in.nextString(); break;
				case "phone": l.mPhone = @in.nextString(); break;
				case "email": l.mEmail = @in.nextString(); break;
				case "mpaa_rating": l.mMpaaRating = @in.nextString(); break;
				case "stars": l.mStars = @in.nextString(); break;
				case "cast": l.mCast = @in.nextString(); break;
				case "director": l.mDirector = @in.nextString(); break;
				case "description": l.mDescription = @in.nextString(); break;
				// With DefaultJsonReader, nextInt rejects values outside the int range instead of
				// truncating them.
				case "year": l.mYear = java.lang.Integer.valueOf(@in.nextInt()); break;
				case "leading_advertisement_urls": l.mLeadingAdvertisementUrls = (java.util.List)readStrings(@in, new java.util.ArrayList()); break;
				case "trailing_advertisement_urls": l.mTrailingAdvertisementUrls = (java.util.List)readStrings(@in, new java.util.ArrayList()); break;
				case "trailer_links":
					// A fresh list is made for each occurrence, so a repeated "trailer_links" key
					// replaces the earlier list rather than appending to it.
					l.mTrailerLinks = new java.util.ArrayList();
					@in.beginArray();
					while (@in.hasNext())
					{
						l.mTrailerLinks.add(TrailerLink.fromJson(@in));
					}
					@in.endArray();
					break;
				// DefaultJsonReader's skipValue consumes the whole value, nested arrays and
				// objects included, so the loop lands on the next name.
				default: @in.skipValue(); break;
				}
			}
			@in.endObject();
			return l;
		}
	}
}
