/*
 * Turns a Link into whatever the client should act on next: a login prompt, a LinkList, a
 * Playlist, or an internal or external web link. loadContent handles placeholder URLs, playable
 * links, web pages and plain audio files itself. Everything else becomes a ContentRequest whose
 * result passes through CachingResponseListener, which stores lists and tracks online and login
 * state, and then ContentResponseListener, which rewrites lists. Results known without the network
 * still go through the scheduler via callAfter. The returned ForwardingCancelable is retargeted
 * whenever the work moves to a new scheduled call, request or redirect. The stores and the online,
 * login and network-home fields are shared by every load.
 */
using System;
using com.quadazo.apptoolkit.shared.chat;
using com.quadazo.apptoolkit.shared.drm;
using com.quadazo.apptoolkit.shared.http.client;
using com.quadazo.apptoolkit.shared.mainloop;
using com.quadazo.apptoolkit.shared.util;
using com.quadazo.apptoolkit.shared.webapi;
using java.util;

namespace com.quadazo.apptoolkit.shared.content;

public sealed class ContentLoader : object
{
	/// <summary>
	/// Result that tells the client to open the URL outside the app. It comes from page URLs, from
	/// web_link links that are not internal, and from WebPage responses that are not internal.
	/// </summary>
	public sealed class ExternalWebLink : object
	{
		private string mUrl;

		public ExternalWebLink(string url)
		{
			mUrl = url;
		}

		public string getUrl()
		{
			return mUrl;
		}
	}

	/// <summary>
	/// Result that tells the client to show the URL inside the app. The source link is kept when
	/// the result came from a Link, and it is null when the two-argument constructor is used.
	/// </summary>
	public sealed class InternalWebLink : object
	{
		private Link mSourceLink;

		private string mName;

		private string mUrl;

		public InternalWebLink(Link sourceLink, string name, string url)
		{
			mSourceLink = sourceLink;
			mName = name;
			mUrl = url;
		}

		public InternalWebLink(string name, string url)
		{
			mSourceLink = null;
			mName = name;
			mUrl = url;
		}

		public Link getSourceLink()
		{
			return mSourceLink;
		}

		public string getName()
		{
			return mName;
		}

		public string getUrl()
		{
			return mUrl;
		}
	}

	/// <summary>
	/// Delivered in place of content when the member home URL is asked for while logged out, or
	/// when a content request fails with a non-API 403.
	/// </summary>
	public sealed class LoginRequest : object
	{
		private Link mLink;

		public LoginRequest(Link link)
		{
			mLink = link;
		}

		public Link getLink()
		{
			return mLink;
		}
	}

	/// <summary>
	/// Placeholder URLs with the quadazo: scheme are never requested as they are. loadContent
	/// either answers them from local stores or replaces them with a remote URL.
	/// </summary>
	private const string DOWNLOADS_PLACEHOLDER_URL = "quadazo:downloads";

	private const string PRESETS_PLACEHOLDER_URL = "quadazo:presets";

	/// <summary>
	/// Only loaded when logged in. It also replaces any network home URL learned from a loaded
	/// list.
	/// </summary>
	private const string REAL_NETWORK_HOME_URL = "https://member.content.example/home.html";

	private const string RECENTLY_PLAYED_PLACEHOLDER_URL = "quadazo:recent";

	private const string REMOTE_RECENTLY_PLAYED_URL = "https://member.content.example/content/api/recently_played/";

	private ApiClient mApiClient;

	private ChatSession.Factory mChatSessionFactory;

	/// <summary>
	/// Handed to every ContentRequest that loadContent builds. It is filled through
	/// addContentResponseParser.
	/// </summary>
	private ArrayList mContentResponseParsers;

	private DownloadManager mDownloadManager;

	/// <summary>
	/// Prefixes that isInternalWebLink matches against. The constructor adds the defaults, and
	/// addInternalWebLinkUrlPrefix can add more.
	/// </summary>
	private ArrayList mInternalWebLinkUrlPrefixes;

	/// <summary>
	/// Login state seen at the last successful response. CachingResponseListener compares it with
	/// the current state to detect a fresh login.
	/// </summary>
	private bool mIsLoggedIn;

	/// <summary>
	/// False until the first successful content response, and set false again by any content error.
	/// Advertisement items are only added while it is true.
	/// </summary>
	private bool mIsOnline;

	private ItemPlaybackPositionStore mItemPlaybackPositionStore;

	private KeyExchangeStore mKeyExchangeStore;

	private LinkListStore mLinkListStore;

	/// <summary>
	/// Network home URL taken from a loaded list. It is kept across loads, so every later list has
	/// matching items rewritten into a login link.
	/// </summary>
	private string mNewNetworkHomeUrl;

	private PresetManager mPresetManager;

	private DelayedCallScheduler mScheduler;

	/// <summary>
	/// Sends only the entries not yet marked synced. A successful PUT marks an entry synced, so a
	/// failed entry is retried the next time this runs.
	/// </summary>
	private void syncItemPlaybackPositions()
	{
		Iterator entryIterator = mItemPlaybackPositionStore.getAllEntries().iterator();
		while (true)
		{
			if (!entryIterator.hasNext())
			{
				break;
			}

			ItemPlaybackPositionStore.Entry entry = (ItemPlaybackPositionStore.Entry)entryIterator.next();
			if (entry.isSynced())
			{
				continue;
			}

			syncItemPlaybackPositionEntry(entry);
		}
	}

	/// <summary>
	/// Records a visit to an external page. The request's outcome is not passed back to any caller.
	/// </summary>
	private void addToWebsiteHistory(string name, string url)
	{
		Response.Listener listener = new WebsiteHistoryResponseListener(this);
		Response.ErrorListener errorListener = new WebsiteHistoryErrorListener(this);
		mApiClient.performRequest(new WebsiteHistoryAddRequest(name, url, listener, errorListener));
	}

	/// <summary>
	/// Builds the downloads list shown for the downloads placeholder, sorted by name ignoring case.
	/// </summary>
	private ArrayList getSortedDownloads()
	{
		ArrayList downloads = new ArrayList();
		Iterator linkIterator = mDownloadManager.getAllLinks().iterator();
		while (true)
		{
			if (!linkIterator.hasNext())
			{
				break;
			}

			Link link = (Link)linkIterator.next();
			// A link is left out when its parent category is itself downloaded, so only the parent
			// appears in the list.
			if (link.getParentCategoryUrl() != null)
			{
				Link parentLink = new Link("test", link.getParentCategoryUrl());
				if (mDownloadManager.has(parentLink))
				{
					continue;
				}
			}

			// Links whose stored list is a recording sequence get the downloaded_sequence type. A
			// later reload of such a link is then served from mLinkListStore by
			// StoredListRunnable.
			if (mLinkListStore != null && mLinkListStore.has(link.getUrl()) && mLinkListStore.get(link.getUrl()).isRecordingSequence())
			{
				link = new Link(link.getName(), link.getUrl(), "downloaded_sequence");
			}

			downloads.add(link);
		}

		Collections.sort(downloads, new DownloadNameComparator(this));
		return downloads;
	}

	/// <summary>
	/// On success PlaybackPositionSyncedListener re-stores the entry as synced. On failure nothing
	/// changes, so the entry stays unsynced.
	/// </summary>
	private void syncItemPlaybackPositionEntry(ItemPlaybackPositionStore.Entry entry)
	{
		Response.Listener listener = new PlaybackPositionSyncedListener(this, entry);
		Response.ErrorListener errorListener = new PlaybackPositionSyncErrorListener(this);
		mApiClient.performRequest(new ItemPlaybackPositionPutRequest(entry.getUrl(), entry.getPosition(), listener, errorListener));
	}

	/// <summary>
	/// Runs the runnable through the scheduler with zero delay instead of inline. The scheduler's
	/// cancelable is stored so the caller's handle can stop the delivery.
	/// </summary>
	private void callAfter(ForwardingCancelable forwardingCancelable, java.lang.Runnable runnable)
	{
		forwardingCancelable.setUnderlyingCancelable(mScheduler.callAfterDelay(0, runnable));
	}

	/// <summary>
	/// Checks cases in a fixed order, and the first match answers. The order is: logged-out home,
	/// presets, recently played, downloads, playable media, body URL, page URL, web_link, audio
	/// file extension, stored sequence reload, and finally a network request. Presets and recently
	/// played may only swap the URL and fall through to later checks.
	/// </summary>
	public Cancelable loadContent(Link originalLink, LinkList sourceList, bool isReload, Response.Listener clientListener, Response.ErrorListener clientErrorListener)
	{
		Link link = originalLink.usingStandaloneName();
		ForwardingCancelable cancelable = new ForwardingCancelable();
		string url = link.getUrl();

		// Logged-out users get a LoginRequest instead of a failing request for the member home.
		if (url.Equals(REAL_NETWORK_HOME_URL) && !mApiClient.isLoggedIn())
		{
			callResponseListenerAfter(clientListener, cancelable, new LoginRequest(link));
			return cancelable;
		}

		if (url.Equals(PRESETS_PLACEHOLDER_URL))
		{
			if (!mPresetManager.isRemoteAvailable())
			{
				callResponseListenerAfter(clientListener, cancelable, new LinkList(link.getName(), url, getSortedPresets()));
				return cancelable;
			}

			// With remote presets available, the placeholder becomes the remote URL and is loaded
			// like any list, with request caching turned off further down.
			url = mPresetManager.getRemotePresetsUrl();
		}

		if (url.Equals(RECENTLY_PLAYED_PLACEHOLDER_URL))
		{
			if (!mApiClient.isLoggedIn())
			{
				callResponseListenerAfter(clientListener, cancelable, new LinkList(link.getName(), url, getRecentlyPlayed()));
				return cancelable;
			}

			// Logged in, recently played is fetched from the server. Logged out, it is built
			// locally from playback positions.
			url = REMOTE_RECENTLY_PLAYED_URL;
		}

		if (url.Equals(DOWNLOADS_PLACEHOLDER_URL))
		{
			// A reload lists the current downloads right away. A first load waits until download
			// authorizations are synced, and that sync's cancelable becomes the handle's target.
			if (isReload)
			{
				callAfter(cancelable, new ReloadDownloadsRunnable(this, clientListener, link));
			}
			else
			{
				cancelable.setUnderlyingCancelable(mDownloadManager.syncDownloadAuthorizations(new DownloadsSyncedRunnable(this, clientListener, link)));
			}

			return cancelable;
		}

		if (link.getPlaylistUrl() != null)
		{
			// A playlist URL replaces the request URL for the network path below. The
			// playable-media branch still builds its items from the link itself.
			url = link.getPlaylistUrl();
		}

		// Links with stream, download or recording URLs are answered with a Playlist and never
		// requested as content.
		if (link.getStreamAuthorizationUrl() != null || link.getDownloadAuthorizationUrl() != null || link.getRecordingUrl() != null)
		{
			if (sourceList != null && sourceList.isRecordingSequence())
			{
				// Stays -1 when no item in the sequence has the same URL as the link.
				int startIndex = -1;
				for (int index = 0; index < sourceList.getItems().size(); index++)
				{
					Link sequenceItem = (Link)sourceList.getItems().get(index);
					if (sequenceItem.getUrl().Equals(link.getUrl()))
					{
						startIndex = index;
						break;
					}
				}

				Playlist sequencePlaylist = new Playlist(sourceList, mDownloadManager == null || mDownloadManager.has(link), startIndex);
				callResponseListenerAfter(clientListener, cancelable, sequencePlaylist);
				return cancelable;
			}

			ArrayList items = new ArrayList();
			// Advertisement items are added only while online, so offline playback holds just the
			// link itself.
			if (mIsOnline && link.getLeadingAdvertisementUrls() != null)
			{
				Iterator leadingIterator = link.getLeadingAdvertisementUrls().iterator();
				while (leadingIterator.hasNext())
				{
					string advertisementUrl = (string)leadingIterator.next();
					items.add(new PlaylistItem(advertisementUrl, true, null));
				}
			}

			// A disclaimer item is added before a movie when no leading advertisement was added.
			// The check finds the newest recently played movie, and only that one.
			if (mIsOnline && items.size() == 0 && link.getUrl().IndexOf("/movies/", StringComparison.Ordinal) != -1)
			{
				ItemPlaybackPosition lastMoviePosition = null;
				Iterator recentIterator = getRecentlyPlayed().iterator();
				while (recentIterator.hasNext())
				{
					Link recentLink = (Link)recentIterator.next();
					if (recentLink.getUrl().IndexOf("/movies/", StringComparison.Ordinal) != -1)
					{
						lastMoviePosition = mItemPlaybackPositionStore.get(recentLink.getPlaybackPositionUrl());
						break;
					}
				}

				Date now = new Date();
				// Times are in milliseconds, so 14400000 is four hours. If the last movie played
				// five hours ago, 18000000 is at least 14400000 and the item is added. One hour
				// ago gives 3600000, so it is not added.
				if (lastMoviePosition == null || now.getTime() - lastMoviePosition.getTimestamp().getTime() >= 14400000L)
				{
					items.add(new PlaylistItem("http://audio.content.example/ads/dvsdisclaim.mp3", true, null));
				}
			}

			items.add(new PlaylistItem(link));
			if (mIsOnline && link.getTrailingAdvertisementUrls() != null)
			{
				Iterator trailingIterator = link.getTrailingAdvertisementUrls().iterator();
				while (trailingIterator.hasNext())
				{
					string advertisementUrl = (string)trailingIterator.next();
					items.add(new PlaylistItem(advertisementUrl, true, null));
				}
			}

			// The third argument is true only when a download manager exists and already holds
			// this link.
			Playlist playlist = new Playlist(link, items, mDownloadManager != null && mDownloadManager.has(link), null, null);
			callResponseListenerAfter(clientListener, cancelable, playlist);
			return cancelable;
		}

		// A body URL is shown inside the app, with the link kept as its source.
		if (link.getBodyUrl() != null)
		{
			InternalWebLink bodyLink = new InternalWebLink(link, link.getName(), link.getBodyUrl());
			callResponseListenerAfter(clientListener, cancelable, bodyLink);
			return cancelable;
		}

		// A page URL counts only when the link has no playlist, recording or stream-authorization
		// URL. It is logged to website history and opened externally.
		if (link.getPageUrl() != null && link.getPlaylistUrl() == null && link.getRecordingUrl() == null && link.getStreamAuthorizationUrl() == null)
		{
			addToWebsiteHistory(link.getName(), link.getPageUrl());
			ExternalWebLink pageLink = new ExternalWebLink(link.getPageUrl());
			callResponseListenerAfter(clientListener, cancelable, pageLink);
			return cancelable;
		}

		if (link.getType() != null && link.getType().Equals("web_link"))
		{
			// Internal URLs are not added to website history; only external ones are.
			if (isInternalWebLink(url))
			{
				InternalWebLink internalLink = new InternalWebLink(link, link.getName(), url);
				callResponseListenerAfter(clientListener, cancelable, internalLink);
				return cancelable;
			}

			addToWebsiteHistory(link.getName(), url);
			ExternalWebLink externalLink = new ExternalWebLink(url);
			callResponseListenerAfter(clientListener, cancelable, externalLink);
			return cancelable;
		}

		// The fragment is dropped only for the extension test. For example, "x/a.mp3#t=5" gives
		// the path "x/a.mp3", which matches, while the item keeps the full URL.
		int fragmentIndex = url.IndexOf('#');
		string path = fragmentIndex == -1 ? url : url.Substring(0, fragmentIndex);
		if (path.EndsWith(".mp3", StringComparison.Ordinal) || path.EndsWith(".aac", StringComparison.Ordinal) || path.EndsWith(".m4a", StringComparison.Ordinal) || path.EndsWith(".ogg", StringComparison.Ordinal))
		{
			ArrayList audioItems = new ArrayList();
			audioItems.add(new PlaylistItem(url, false, null));
			Playlist audioPlaylist = new Playlist(link, audioItems, true, null, null);
			callResponseListenerAfter(clientListener, cancelable, audioPlaylist);
			return cancelable;
		}

		ContentResponseListener responseListener = new ContentResponseListener(this, link, isReload, clientListener, cancelable, sourceList, clientErrorListener);
		// A reload of a downloaded sequence whose list is stored is served from mLinkListStore. It
		// goes straight to ContentResponseListener and skips the caching listener.
		if (isReload && link.getType() != null && link.getType().Equals("downloaded_sequence") && mDownloadManager != null && mLinkListStore != null && mLinkListStore.has(link.getUrl()))
		{
			callAfter(cancelable, new StoredListRunnable(this, link, responseListener));
			return cancelable;
		}

		// Successful responses pass through CachingResponseListener and then
		// ContentResponseListener. Errors go to ContentErrorListener, which can fall back to the
		// stored list for the same URL.
		CachingResponseListener cachingListener = new CachingResponseListener(this, url, responseListener);
		ContentErrorListener errorListener = new ContentErrorListener(this, clientListener, link, url, responseListener, clientErrorListener);
		ContentRequest request = new ContentRequest(link, url, mChatSessionFactory, mContentResponseParsers, cachingListener, errorListener);
		// The remote recently played and remote presets requests are marked not to be cached.
		// CachingResponseListener still stores any resulting LinkList.
		if (url.Equals(REMOTE_RECENTLY_PLAYED_URL) || (mPresetManager.isRemoteAvailable() && url.Equals(mPresetManager.getRemotePresetsUrl())))
		{
			request.setShouldCache(false);
		}

		cancelable.setUnderlyingCancelable(mApiClient.performRequest(request));
		return cancelable;
	}

	private void callResponseListenerAfter(Response.Listener clientListener, ForwardingCancelable forwardingCancelable, object response)
	{
		callAfter(forwardingCancelable, new DeliverResponseRunnable(this, clientListener, response));
	}

	/// <summary>
	/// Holds only local presets. It is used when no remote preset source is available.
	/// </summary>
	private ArrayList getSortedPresets()
	{
		ArrayList presets = new ArrayList();
		Iterator linkIterator = mPresetManager.getAllLocalLinks().iterator();
		while (true)
		{
			if (!linkIterator.hasNext())
			{
				break;
			}

			Link link = (Link)linkIterator.next();
			presets.add(link);
		}

		Collections.sort(presets, new PresetNameComparator(this));
		return presets;
	}

	/// <summary>
	/// Sorts copies of all playback entries newest first, then keeps the links of the first ten.
	/// </summary>
	private ArrayList getRecentlyPlayed()
	{
		ArrayList entries = new ArrayList();
		Iterator entryIterator = mItemPlaybackPositionStore.getAllEntries().iterator();
		ItemPlaybackPositionStore.Entry entry;
		while (true)
		{
			if (!entryIterator.hasNext())
			{
				break;
			}

			entry = (ItemPlaybackPositionStore.Entry)entryIterator.next();
			entries.add(entry);
		}

		Collections.sort(entries, new RecentEntryComparator(this));
		ArrayList recentLinks = new ArrayList();
		int count = 0;
		Iterator sortedIterator = entries.iterator();
		while (true)
		{
			if (!sortedIterator.hasNext())
			{
				break;
			}

			entry = (ItemPlaybackPositionStore.Entry)sortedIterator.next();
			// Caps the result at ten links. Fewer entries give a shorter list, and no entries give
			// an empty one.
			if (count >= 10)
			{
				break;
			}

			recentLinks.add(entry.getLink());
			count++;
		}

		return recentLinks;
	}

	/// <summary>
	/// A URL ending in "#disposition=external" is always external. Any other URL is internal only
	/// when it starts with one of mInternalWebLinkUrlPrefixes, compared case-sensitively.
	/// </summary>
	public bool isInternalWebLink(string url)
	{
		if (url.EndsWith("#disposition=external", StringComparison.Ordinal))
		{
			return false;
		}

		int schemeIndex = url.IndexOf("://", StringComparison.Ordinal);
		if (schemeIndex != -1 && url.Substring(schemeIndex + 3).IndexOf('/') == -1)
		{
			url = url + "/";
		}

		Iterator prefixIterator = mInternalWebLinkUrlPrefixes.iterator();
		while (true)
		{
			if (!prefixIterator.hasNext())
			{
				break;
			}

			string prefix = (string)prefixIterator.next();
			if (url.StartsWith(prefix, StringComparison.Ordinal))
			{
				return true;
			}
		}

		return false;
	}

	public bool isDownloadsLink(Link link)
	{
		return link.getUrl().Equals("quadazo:downloads");
	}

	/// <summary>
	/// The remote presets URL counts only while the preset manager reports remote availability.
	/// </summary>
	public bool isPresetsLink(Link link)
	{
		return link.getUrl().Equals("quadazo:presets") || (mPresetManager.isRemoteAvailable() && link.getUrl().Equals(mPresetManager.getRemotePresetsUrl()));
	}

	public bool isRecentlyPlayedLink(Link link)
	{
		return link.getUrl().Equals("quadazo:recent") || link.getUrl().Equals(REMOTE_RECENTLY_PLAYED_URL);
	}

	public bool isPresetList(LinkList list)
	{
		return list.getUrl().Equals("quadazo:presets") || (mPresetManager.isRemoteAvailable() && list.getUrl().Equals(mPresetManager.getRemotePresetsUrl()));
	}

	/// <summary>
	/// Covers the downloads placeholder list and stored sequences rewritten to the
	/// downloaded_sequence type.
	/// </summary>
	public bool isDownloadList(LinkList list)
	{
		return list.getUrl().Equals("quadazo:downloads") || (list.getType() != null && list.getType().Equals("downloaded_sequence"));
	}

	/// <summary>
	/// The object starts offline, so the first successful response triggers the syncs in
	/// CachingResponseListener.
	/// </summary>
	public ContentLoader(ApiClient apiClient, ChatSession.Factory chatSessionFactory, DownloadManager downloadManager, ItemPlaybackPositionStore itemPlaybackPositionStore, KeyExchangeStore keyExchangeStore, LinkListStore linkListStore, PresetManager presetManager, DelayedCallScheduler scheduler)
	{
		mContentResponseParsers = new ArrayList();
		mInternalWebLinkUrlPrefixes = new ArrayList();
		mIsOnline = false;
		mNewNetworkHomeUrl = null;
		mApiClient = apiClient;
		mChatSessionFactory = chatSessionFactory;
		mDownloadManager = downloadManager;
		mItemPlaybackPositionStore = itemPlaybackPositionStore;
		mKeyExchangeStore = keyExchangeStore;
		mLinkListStore = linkListStore;
		mPresetManager = presetManager;
		mScheduler = scheduler;
		// Logging out clears the key exchange store and the playback positions.
		mApiClient.addOnLogoutListener(new ClearStoresOnLogoutListener(this));
		// This is the baseline that a later successful response compares against to detect a
		// login.
		mIsLoggedIn = mApiClient.isLoggedIn();
		mInternalWebLinkUrlPrefixes.add("https://member.content.example/");
		mInternalWebLinkUrlPrefixes.add("http://content.example/");
		mInternalWebLinkUrlPrefixes.add("http://www.content.example/");
		mInternalWebLinkUrlPrefixes.add("http://static.content.example/");
		mInternalWebLinkUrlPrefixes.add("https://static.content.example/");
		mInternalWebLinkUrlPrefixes.add("http://portal.example/");
		mInternalWebLinkUrlPrefixes.add("https://portal.example/");
		mInternalWebLinkUrlPrefixes.add("http://www.portal.example/");
		mInternalWebLinkUrlPrefixes.add("https://www.portal.example/");
	}

	public void addContentResponseParser(ContentResponseParser parser)
	{
		mContentResponseParsers.add(parser);
	}

	public void addInternalWebLinkUrlPrefix(string prefix)
	{
		mInternalWebLinkUrlPrefixes.add(prefix);
	}

	/// <summary>
	/// Plain load with no source list and no reload flag.
	/// </summary>
	public Cancelable loadContent(Link originalLink, Response.Listener clientListener, Response.ErrorListener clientErrorListener)
	{
		return loadContent(originalLink, null, false, clientListener, clientErrorListener);
	}

	/// <summary>
	/// True when any item in the list is the downloads placeholder. An empty list gives false.
	/// </summary>
	public bool hasDownloadsLink(LinkList list)
	{
		Iterator itemIterator = list.getItems().iterator();
		while (true)
		{
			if (!itemIterator.hasNext())
			{
				break;
			}

			Link item = (Link)itemIterator.next();
			if (isDownloadsLink(item))
			{
				return true;
			}
		}

		return false;
	}

	public bool hasPresetsLink(LinkList list)
	{
		Iterator itemIterator = list.getItems().iterator();
		while (true)
		{
			if (!itemIterator.hasNext())
			{
				break;
			}

			Link item = (Link)itemIterator.next();
			if (isPresetsLink(item))
			{
				return true;
			}
		}

		return false;
	}

	public bool hasRecentlyPlayedLink(LinkList list)
	{
		Iterator itemIterator = list.getItems().iterator();
		while (true)
		{
			if (!itemIterator.hasNext())
			{
				break;
			}

			Link item = (Link)itemIterator.next();
			if (isRecentlyPlayedLink(item))
			{
				return true;
			}
		}

		return false;
	}

	public bool isRecentlyPlayedList(LinkList list)
	{
		return list.getUrl().Equals("quadazo:recent") || list.getUrl().Equals(REMOTE_RECENTLY_PLAYED_URL);
	}

	/// <summary>
	/// The link carries the downloads placeholder, so loading it is answered locally.
	/// </summary>
	public Link getDownloadsLink(string name)
	{
		return new Link(name, "quadazo:downloads");
	}

	public Link getPresetsLink(string name)
	{
		return new Link(name, "quadazo:presets");
	}

	public Link getRecentlyPlayedLink(string name)
	{
		return new Link(name, "quadazo:recent");
	}

	/// <summary>
	/// The link type matches what isRootList looks for, so the loaded list is renamed "Zenrolio".
	/// </summary>
	public Link getEntryPointLink()
	{
		if (mApiClient.isLoggedIn())
		{
			return new Link("Zenrolio", REAL_NETWORK_HOME_URL, "home");
		}

		return new Link("Zenrolio", "https://member.content.example/content/api/iblink/", "sampler");
	}

	/// <summary>
	/// Lists with type sampler or home, as used by getEntryPointLink, are renamed in
	/// ContentResponseListener.
	/// </summary>
	public bool isRootList(LinkList linkList)
	{
		return linkList.getType() != null && (linkList.getType().Equals("sampler") || linkList.getType().Equals("home"));
	}

	/// <summary>
	/// Checks the same three conditions that deleteItemFromList acts on.
	/// </summary>
	public bool canDeleteFromList(LinkList list)
	{
		return isPresetList(list) || isDownloadList(list) || list.getItemDeleteUrl() != null;
	}

	/// <summary>
	/// Checks in order presets, downloads, then a remote delete URL. A list matching more than one
	/// is handled by the first match.
	/// </summary>
	public void deleteItemFromList(Link item, LinkList list)
	{
		if (isPresetList(list))
		{
			mPresetManager.remove(item);
		}
		else if (isDownloadList(list))
		{
			mDownloadManager.remove(item);
		}
		else if (list.getItemDeleteUrl() != null)
		{
			Response.Listener listener = new DeleteResponseListener(this);
			Response.ErrorListener errorListener = new DeleteErrorListener(this);
			// The server delete sends the item's URL to the list's delete URL. Its result is not
			// reported back.
			mApiClient.performRequest(new PresetDeleteRequest(list.getItemDeleteUrl(), item.getUrl(), listener, errorListener));
		}
		else
		{
			// Reached when canDeleteFromList would return false, so callers are expected to check
			// it first.
			throw new java.lang.IllegalStateException();
		}
	}

	/// <summary>
	/// False without a download manager. Otherwise true for download lists, or when any item is
	/// queued or already downloaded.
	/// </summary>
	public bool shouldReloadListOnDownloadEvent(LinkList list)
	{
		if (mDownloadManager == null)
		{
			return false;
		}

		if (isDownloadList(list))
		{
			return true;
		}

		Iterator itemIterator = list.getItems().iterator();
		while (true)
		{
			if (!itemIterator.hasNext())
			{
				break;
			}

			Link item = (Link)itemIterator.next();
			if (mDownloadManager.isInQueue(item) || mDownloadManager.has(item))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Registered in the constructor, so both stores are emptied on every logout.
	/// </summary>
	internal class ClearStoresOnLogoutListener : object, ApiClient.OnLogoutListener
	{
		internal ContentLoader mLoader;

		internal ClearStoresOnLogoutListener(ContentLoader loader)
		{
			mLoader = loader;
		}

		public virtual void onLogout(ApiClient client)
		{
			if (mLoader.mKeyExchangeStore.exists())
			{
				mLoader.mKeyExchangeStore.remove();
			}

			if (mLoader.mItemPlaybackPositionStore != null)
			{
				mLoader.mItemPlaybackPositionStore.clear();
			}
		}
	}

	/// <summary>
	/// Used on reload: it lists downloads without syncing authorizations first.
	/// </summary>
	internal class ReloadDownloadsRunnable : object, java.lang.Runnable
	{
		internal Response.Listener mListener;

		internal Link mLink;

		internal ContentLoader mLoader;

		internal ReloadDownloadsRunnable(ContentLoader loader, Response.Listener listener, Link link)
		{
			mLoader = loader;
			mListener = listener;
			mLink = link;
		}

		public virtual void run()
		{
			mListener.onResponse(new LinkList(mLink.getName(), mLink.getUrl(), mLoader.getSortedDownloads()));
		}
	}

	/// <summary>
	/// Run after download authorizations finish syncing on a first load. It builds the same sorted
	/// list.
	/// </summary>
	internal class DownloadsSyncedRunnable : object, java.lang.Runnable
	{
		internal Response.Listener mListener;

		internal Link mLink;

		internal ContentLoader mLoader;

		internal DownloadsSyncedRunnable(ContentLoader loader, Response.Listener listener, Link link)
		{
			mLoader = loader;
			mListener = listener;
			mLink = link;
		}

		public virtual void run()
		{
			mListener.onResponse(new LinkList(mLink.getName(), mLink.getUrl(), mLoader.getSortedDownloads()));
		}
	}

	/// <summary>
	/// Final stage for network and stored responses. It rewrites lists, turns WebPages into web
	/// links, and follows Link responses as redirects.
	/// </summary>
	internal class ContentResponseListener : object, Response.Listener
	{
		internal Link mLink;

		internal bool mIsReload;

		internal Response.Listener mClientListener;

		internal ForwardingCancelable mCancelable;

		internal LinkList mSourceList;

		internal Response.ErrorListener mClientErrorListener;

		internal ContentLoader mLoader;

		internal ContentResponseListener(ContentLoader loader, Link link, bool isReload, Response.Listener clientListener, ForwardingCancelable cancelable, LinkList sourceList, Response.ErrorListener clientErrorListener)
		{
			mLoader = loader;
			mLink = link;
			mIsReload = isReload;
			mClientListener = clientListener;
			mCancelable = cancelable;
			mSourceList = sourceList;
			mClientErrorListener = clientErrorListener;
		}

		public virtual void onResponse(object response)
		{
			if (response is LinkList)
			{
				LinkList list = (LinkList)response;
				// For a downloaded_sequence link, only items that are downloaded or queued are
				// kept. The keyword search URL is cleared from that filtered list.
				if (list.isRecordingSequence())
				{
					if (mLoader.mDownloadManager != null && mLink.getType() != null && mLink.getType().Equals("downloaded_sequence"))
					{
						ArrayList downloadedItems = new ArrayList();
						Iterator itemIterator = list.getItems().iterator();
						while (true)
						{
							if (!itemIterator.hasNext())
							{
								break;
							}

							Link item = (Link)itemIterator.next();
							if (mLoader.mDownloadManager.has(item) || mLoader.mDownloadManager.isInQueue(item))
							{
								downloadedItems.add(item);
							}
						}

						list = list.withItems(downloadedItems).withType(mLink.getType()).withKeywordSearchUrl(null);
					}

					// A first load of a sequence with a saved position opens a Playlist at index
					// -1 instead of showing the list. A reload always shows the list.
					if (list.hasPlaybackPosition() && !mIsReload)
					{
						Playlist playlist = new Playlist(list, true, -1);
						mClientListener.onResponse(playlist);
						return;
					}
				}

				if (mLoader.isRootList(list))
				{
					list = list.withName("Zenrolio");
				}

				// The list's own network home URL is remembered, then replaced with the member
				// home.
				if (list.getNetworkHomeUrl() != null)
				{
					mLoader.mNewNetworkHomeUrl = list.getNetworkHomeUrl();
					list = list.withNetworkHomeUrl(REAL_NETWORK_HOME_URL);
				}

				// Items pointing at the remembered URL become a "Log In" link to the member home,
				// which loadContent answers with a LoginRequest when logged out.
				if (mLoader.mNewNetworkHomeUrl != null)
				{
					ArrayList items = new ArrayList();
					Iterator itemIterator = list.getItems().iterator();
					while (true)
					{
						if (!itemIterator.hasNext())
						{
							break;
						}

						Link item = (Link)itemIterator.next();
						if (item.getUrl().Equals(mLoader.mNewNetworkHomeUrl))
						{
							item = new Link("Log In", REAL_NETWORK_HOME_URL, "home");
						}

						items.add(item);
					}

					list = list.withItems(items);
				}

				mClientListener.onResponse(list);
			}
			else if (response is WebPage)
			{
				WebPage page = (WebPage)response;
				string pageUrl = page.getUrl();
				// Internal pages keep the page's name and the original link as source. External
				// pages use the link's name for website history.
				if (mLoader.isInternalWebLink(pageUrl))
				{
					InternalWebLink internalLink = new InternalWebLink(mLink, page.getName(), pageUrl);
					mClientListener.onResponse(internalLink);
				}
				else
				{
					mLoader.addToWebsiteHistory(mLink.getName(), pageUrl);
					ExternalWebLink externalLink = new ExternalWebLink(pageUrl);
					mClientListener.onResponse(externalLink);
				}
			}
			else if (response is Link)
			{
				// A Link response starts a new load with the same context, and the caller's handle
				// is retargeted so it can cancel the follow-up.
				mCancelable.setUnderlyingCancelable(mLoader.loadContent((Link)response, mSourceList, mIsReload, mClientListener, mClientErrorListener));
			}
			else
			{
				mClientListener.onResponse(response);
			}
		}
	}

	/// <summary>
	/// Serves a stored list for a reload. The caller has already checked that the list exists in
	/// mLinkListStore.
	/// </summary>
	internal class StoredListRunnable : object, java.lang.Runnable
	{
		internal Link mLink;

		internal Response.Listener mListener;

		internal ContentLoader mLoader;

		internal StoredListRunnable(ContentLoader loader, Link link, Response.Listener listener)
		{
			mLoader = loader;
			mLink = link;
			mListener = listener;
		}

		public virtual void run()
		{
			LinkList storedList = mLoader.mLinkListStore.get(mLink.getUrl());
			mListener.onResponse(storedList);
		}
	}

	/// <summary>
	/// Runs first for every successful network response. It updates the shared online and login
	/// state, triggers syncs on transitions, and stores lists for offline use.
	/// </summary>
	internal class CachingResponseListener : object, Response.Listener
	{
		internal string mUrl;

		internal Response.Listener mListener;

		internal ContentLoader mLoader;

		internal CachingResponseListener(ContentLoader loader, string url, Response.Listener listener)
		{
			mLoader = loader;
			mUrl = url;
			mListener = listener;
		}

		public virtual void onResponse(object response)
		{
			bool wasOnline = mLoader.mIsOnline;
			mLoader.mIsOnline = true;
			bool wasLoggedIn = mLoader.mIsLoggedIn;
			mLoader.mIsLoggedIn = mLoader.mApiClient.isLoggedIn();
			// Coming back online while logged in re-syncs download authorizations, without a
			// callback.
			if (!wasOnline && wasLoggedIn && mLoader.mDownloadManager != null)
			{
				mLoader.mDownloadManager.syncDownloadAuthorizations(null);
			}

			// Runs on an offline-to-online change or a fresh login. Unsynced playback positions
			// are pushed and local presets are migrated to the remote source.
			if (!wasOnline || (!wasLoggedIn && mLoader.mApiClient.isLoggedIn()))
			{
				mLoader.syncItemPlaybackPositions();
				mLoader.mPresetManager.migrateLocalToRemote();
			}

			if (response is LinkList)
			{
				LinkList list = (LinkList)response;
				if (mLoader.mLinkListStore != null)
				{
					// Stored under the requested URL, which may be a remote or playlist URL rather
					// than the link's URL. ContentErrorListener looks it up by the same key.
					mLoader.mLinkListStore.put(mUrl, list);
				}
			}

			mListener.onResponse(response);
		}
	}

	/// <summary>
	/// Handles failed content requests. The order is the 403 prompt, then the stored copy, then the
	/// client's error listener.
	/// </summary>
	internal class ContentErrorListener : object, Response.ErrorListener
	{
		internal Response.Listener mClientListener;

		internal Link mLink;

		internal string mUrl;

		internal Response.Listener mResponseListener;

		internal Response.ErrorListener mClientErrorListener;

		internal ContentLoader mLoader;

		internal ContentErrorListener(ContentLoader loader, Response.Listener clientListener, Link link, string url, Response.Listener responseListener, Response.ErrorListener clientErrorListener)
		{
			mLoader = loader;
			mClientListener = clientListener;
			mLink = link;
			mUrl = url;
			mResponseListener = responseListener;
			mClientErrorListener = clientErrorListener;
		}

		public virtual void onErrorResponse(HttpClientError error)
		{
			// Any failure marks the loader offline, which suppresses advertisement items until a
			// request succeeds.
			mLoader.mIsOnline = false;
			// A non-API error whose networkResponse.statusCode is 403 is answered with a login prompt for the link
			// instead of an error, and the cached copy is not consulted.
			if (error != null && !(error is ApiError) && error.networkResponse != null && error.networkResponse.statusCode == 403)
			{
				mClientListener.onResponse(new LoginRequest(mLink));
				return;
			}

			// API errors are always forwarded. Other errors, or a null error, fall back to the
			// stored list, which passes through ContentResponseListener but is not stored again.
			if ((error == null || !(error is ApiError)) && mLoader.mLinkListStore != null && mLoader.mLinkListStore.has(mUrl))
			{
				mResponseListener.onResponse(mLoader.mLinkListStore.get(mUrl));
				return;
			}

			mClientErrorListener.onErrorResponse(error);
		}
	}

	internal class DeleteResponseListener : object, Response.Listener
	{
		internal ContentLoader mLoader;

		internal DeleteResponseListener(ContentLoader loader)
		{
			mLoader = loader;
		}

		/// <summary>
		/// A successful delete needs no follow-up, so nothing is done.
		/// </summary>
		public virtual void onResponse(java.lang.Void response)
		{
		}

		public virtual void onResponse(object response)
		{
			onResponse((java.lang.Void)response);
		}
	}

	internal class DeleteErrorListener : object, Response.ErrorListener
	{
		internal ContentLoader mLoader;

		internal DeleteErrorListener(ContentLoader loader)
		{
			mLoader = loader;
		}

		public virtual void onErrorResponse(HttpClientError error)
		{
		}
	}

	internal class PlaybackPositionSyncedListener : object, Response.Listener
	{
		internal ItemPlaybackPositionStore.Entry mEntry;

		internal ContentLoader mLoader;

		internal PlaybackPositionSyncedListener(ContentLoader loader, ItemPlaybackPositionStore.Entry entry)
		{
			mLoader = loader;
			mEntry = entry;
		}

		public virtual void onResponse(java.lang.Void response)
		{
			// Re-stores the entry with the synced flag true, so syncItemPlaybackPositions skips it
			// from now on.
			mLoader.mItemPlaybackPositionStore.put(mEntry.getUrl(), mEntry.getPosition(), mEntry.getLink(), true);
		}

		public virtual void onResponse(object response)
		{
			onResponse((java.lang.Void)response);
		}
	}

	internal class PlaybackPositionSyncErrorListener : object, Response.ErrorListener
	{
		internal ContentLoader mLoader;

		internal PlaybackPositionSyncErrorListener(ContentLoader loader)
		{
			mLoader = loader;
		}

		/// <summary>
		/// A failed sync leaves the entry unsynced, so it is sent again the next time positions are
		/// synced.
		/// </summary>
		public virtual void onErrorResponse(HttpClientError error)
		{
		}
	}

	internal class DeliverResponseRunnable : object, java.lang.Runnable
	{
		internal Response.Listener mListener;

		internal object mResponse;

		internal ContentLoader mLoader;

		internal DeliverResponseRunnable(ContentLoader loader, Response.Listener listener, object response)
		{
			mLoader = loader;
			mListener = listener;
			mResponse = response;
		}

		public virtual void run()
		{
			// Delivers a result that loadContent already knew, from the scheduler instead of from
			// inside loadContent.
			mListener.onResponse(mResponse);
		}
	}

	internal class RecentEntryComparator : object, Comparator
	{
		internal ContentLoader mLoader;

		internal RecentEntryComparator(ContentLoader loader)
		{
			mLoader = loader;
		}

		public virtual int compare(ItemPlaybackPositionStore.Entry a, ItemPlaybackPositionStore.Entry b)
		{
			// The comparison of timestamps is negated, so newer entries sort first. For example,
			// an entry from today comes before one from yesterday.
			return -(a.getPosition().getTimestamp().compareTo(b.getPosition().getTimestamp()));
		}

		public virtual int compare(object a, object b)
		{
			return compare((ItemPlaybackPositionStore.Entry)a, (ItemPlaybackPositionStore.Entry)b);
		}
	}

	internal class PresetNameComparator : object, Comparator
	{
		internal ContentLoader mLoader;

		internal PresetNameComparator(ContentLoader loader)
		{
			mLoader = loader;
		}

		public virtual int compare(Link a, Link b)
		{
			// Compares names ignoring case, so "apple" and "Banana" sort as a, b.
			return java.lang.String.CASE_INSENSITIVE_ORDER.compare(a.getName(), b.getName());
		}

		public virtual int compare(object a, object b)
		{
			return compare((Link)a, (Link)b);
		}
	}

	internal class DownloadNameComparator : object, Comparator
	{
		internal ContentLoader mLoader;

		internal DownloadNameComparator(ContentLoader loader)
		{
			mLoader = loader;
		}

		public virtual int compare(Link a, Link b)
		{
			// Same case-insensitive name order as the preset comparator.
			return java.lang.String.CASE_INSENSITIVE_ORDER.compare(a.getName(), b.getName());
		}

		public virtual int compare(object a, object b)
		{
			return compare((Link)a, (Link)b);
		}
	}

	internal class WebsiteHistoryResponseListener : object, Response.Listener
	{
		internal ContentLoader mLoader;

		internal WebsiteHistoryResponseListener(ContentLoader loader)
		{
			mLoader = loader;
		}

		/// <summary>
		/// The website history response carries nothing the loader uses.
		/// </summary>
		public virtual void onResponse(java.lang.Void response)
		{
		}

		public virtual void onResponse(object response)
		{
			onResponse((java.lang.Void)response);
		}
	}

	internal class WebsiteHistoryErrorListener : object, Response.ErrorListener
	{
		internal ContentLoader mLoader;

		internal WebsiteHistoryErrorListener(ContentLoader loader)
		{
			mLoader = loader;
		}

		public virtual void onErrorResponse(HttpClientError error)
		{
		}
	}
}
