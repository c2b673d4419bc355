/*
 * Plays a playlist through a media player: it chooses where to start, gets a playable URL, and
 * keeps a saved position in step with a server and a local store. A start begins in startPlayback,
 * which may fetch a saved position over the API. That answer passes through gotInitialPosition,
 * which may raise a resume offer. verifiedInitialPosition then picks a source: a direct URL, a
 * downloaded copy with an authorization check, or a three-request stream authorization chain.
 * gotFinalUrl builds and prepares the player. Nested listener classes receive the asynchronous
 * answers and reach private state through static access helpers; pending work is held in
 * Cancelable fields that stopPlayback cancels, and state changes are broadcast to registered
 * listeners.
 */
using System;
using System.Runtime.CompilerServices;
using IKVM.Attributes;

namespace com.quadazo.apptoolkit.shared.content
{
	/// <summary>
	/// Created through Factory.newPlayer, which supplies the shared services; the playlist is the
	/// only per-instance input.
	/// </summary>
	public sealed class HighLevelPlayer : global::java.lang.Object
	{
		/// <summary>
		/// Delay handed to the scheduler after a pause whose duration is known. When it expires,
		/// extendedPause records the position, releases the player and clears mPlaylistPosition, so
		/// the next play() rebuilds everything through startPlayback.
		/// </summary>
		private const int EXTENDED_PAUSE_DELAY = 30000;

		/// <summary>
		/// In previousTrack, a current position at or below this value moves back one item, and a
		/// position above it restarts the same item. Example: position 3000 on item 2 goes to item
		/// 1; position 8000 restarts item 2.
		/// </summary>
		private const int PREVIOUS_TRACK_MAX_POSITION = 5000;

		/// <summary>
		/// Interval between periodic position uploads while playing.
		/// </summary>
		private const int SEND_POSITION_INTERVAL = 30000;

		/// <summary>
		/// Sends the position GET, PUT and DELETE requests and the key exchange and authorization
		/// requests. The position GETs, the authorization steps and the download sync keep their
		/// Cancelable so stopPlayback can abort them; PUTs and DELETEs are not tracked.
		/// </summary>
		[Modifiers(Modifiers.Private | Modifiers.Final)]
		private com.quadazo.apptoolkit.shared.webapi.ApiClient mApiClient;

		/// <summary>
		/// Non-null while a download-authorization sync runs for an expired offline item. That
		/// keeps canPlay false and isActive true; DownloadAuthorizationSyncRunnable clears it
		/// before it decides anything.
		/// </summary>
		private global::com.quadazo.apptoolkit.shared.util.Cancelable mDownloadAuthorizationSyncCancelable;

		/// <summary>
		/// May be null; verifiedInitialPosition checks it before it treats an item as downloaded.
		/// </summary>
		[Modifiers(Modifiers.Private | Modifiers.Final)]
		private DownloadManager mDownloadManager;

		/// <summary>
		/// Message for the UI, set by the error listeners and kept until consumeErrorMessage clears
		/// it; while it is set, canDiscard is false. The forbid_playback path can store null here
		/// when the body has no "error" field.
		/// </summary>
		private string mErrorMessage;

		/// <summary>
		/// Handle for the scheduled extendedPause. play() and stopPlayback cancel it through
		/// cancelExtendedPause so a resumed or stopped player is not torn down later.
		/// </summary>
		private global::com.quadazo.apptoolkit.shared.util.Cancelable mExtendedPauseCancelable;

		/// <summary>
		/// Item position captured by extendedPause, -1 when none. initialPositionNotAvailable and
		/// gotInitialPosition read it, so a start after a long pause continues from here without a
		/// resume offer.
		/// </summary>
		private int mExtendedPauseItemPosition;

		/// <summary>
		/// Playlist index captured by extendedPause, -1 when none; any other value keeps canDiscard
		/// false. removePlaylistItem clears or shifts it as items are removed.
		/// </summary>
		private int mExtendedPausePlaylistPosition;

		/// <summary>
		/// A single instance reused for each schedule; running it calls extendedPause.
		/// </summary>
		[Modifiers(Modifiers.Private | Modifiers.Final)]
		private java.lang.Runnable mExtendedPauseRunnable;

		/// <summary>
		/// Local cache of positions keyed by position URL. It may be null and is null-checked at
		/// each use; the GET error listeners fall back to it when the server cannot answer.
		/// </summary>
		[Modifiers(Modifiers.Private | Modifiers.Final)]
		private ItemPlaybackPositionStore mItemPlaybackPositionStore;

		/// <summary>
		/// Holds a stored key exchange. gotFinalUrl registers it with the player factory before it
		/// opens a local encrypted file, and authorizeAndPlay uses it instead of requesting a new
		/// one.
		/// </summary>
		[Modifiers(Modifiers.Private | Modifiers.Final)]
		private com.quadazo.apptoolkit.shared.drm.KeyExchangeStore mKeyExchangeStore;

		/// <summary>
		/// Notified by onCompletion only when playback runs past the last item; iteration uses a
		/// copy, so a listener may add or remove itself during the callback.
		/// </summary>
		[Signature("Ljava/util/ArrayList<Lcom/quadazo/apptoolkit/shared/content/HighLevelPlayer$OnCompletionListener;>;")]
		[Modifiers(Modifiers.Private | Modifiers.Final)]
		private global::java.util.ArrayList mOnCompletionListeners;

		/// <summary>
		/// Notified by onStateChange; iteration uses a copy, so a listener may add or remove itself
		/// during the callback.
		/// </summary>
		[Signature("Ljava/util/ArrayList<Lcom/quadazo/apptoolkit/shared/content/HighLevelPlayer$OnStateChangeListener;>;")]
		[Modifiers(Modifiers.Private | Modifiers.Final)]
		private global::java.util.ArrayList mOnStateChangeListeners;

		/// <summary>
		/// Content keys keyed by the content id that gotFinalUrl parses from a local file URL; may
		/// be null.
		/// </summary>
		[Modifiers(Modifiers.Private | Modifiers.Final)]
		private com.quadazo.apptoolkit.shared.drm.PdtbAuthorizationStore mPdtbAuthorizationStore;

		/// <summary>
		/// True when the current pause came from audioFocusLostTransient. audioFocusGained resumes
		/// only in that case, and gotInitialPosition skips the resume offer while it is set;
		/// audioFocusLost and verifiedInitialPosition clear it.
		/// </summary>
		private bool mPausedForTransientFocusLoss;

		/// <summary>
		/// Current media player, null when idle. gotFinalUrl creates it and stopPlayback releases
		/// and clears it; it is non-null during preparation, before mPlayerPrepared turns true.
		/// </summary>
		private com.quadazo.apptoolkit.shared.media.MediaPlayer mPlayer;

		[Modifiers(Modifiers.Private | Modifiers.Final)]
		private com.quadazo.apptoolkit.shared.media.MediaPlayerFactory mPlayerFactory;

		/// <summary>
		/// Set by PlayerPreparedListener and cleared by stopPlayback. It gates seeking, immediate
		/// volume changes, the in-place pause and the final sendPosition on stop, since each of
		/// these needs a prepared player.
		/// </summary>
		private bool mPlayerPrepared;

		[Modifiers(Modifiers.Private | Modifiers.Final)]
		private Playlist mPlaylist;

		/// <summary>
		/// Actual index of the current item in mPlaylist, -1 when none is selected; startPlayback
		/// treats -1 as "look up the start point".
		/// </summary>
		private int mPlaylistPosition;

		/// <summary>
		/// Pending saved-position GET. Its listeners clear it before they process the answer; while
		/// it is set, canPlay is false.
		/// </summary>
		private global::com.quadazo.apptoolkit.shared.util.Cancelable mPositionGetCancelable;

		[Modifiers(Modifiers.Private | Modifiers.Final)]
		private com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener mPositionGetErrorListener;

		/// <summary>
		/// Offer held for the UI when a saved position exists; playback waits until its resume,
		/// restart or cancel clears it.
		/// </summary>
		private HighLevelPlayer.ResumeOffer mResumeOffer;

		[Modifiers(Modifiers.Private | Modifiers.Final)]
		private com.quadazo.apptoolkit.shared.mainloop.DelayedCallScheduler mScheduler;

		private global::com.quadazo.apptoolkit.shared.util.Cancelable mSendPositionCancelable;

		[Modifiers(Modifiers.Private | Modifiers.Final)]
		private java.lang.Runnable mSendPositionRunnable;

		/// <summary>
		/// Holds whichever request of the key exchange, stream authorization and PDTB authorization
		/// chain is in flight. Each step replaces it, and the last step or the shared error
		/// listener clears it.
		/// </summary>
		private global::com.quadazo.apptoolkit.shared.util.Cancelable mStreamAuthorizationCancelable;

		/// <summary>
		/// Requested volume, 1.0 by default. PlayerPreparedListener applies it, audioFocusGained
		/// restores it after ducking, and ducking plays at one fifth of it.
		/// </summary>
		private float mVolume;

		/// <summary>
		/// Sets each marker to -1 or null so a new player starts idle with canDiscard true, builds
		/// the reusable runnables and listener lists, and stores the services that Factory passes
		/// in.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			82,
			232,
			159,
			187,
			135,
			103,
			103,
			103,
			103,
			236,
			72,
			107,
			139,
			103,
			135,
			135,
			103,
			103,
			236,
			71,
			135,
			103,
			236,
			70,
			103,
			235,
			93,
			103,
			103,
			103,
			104,
			104,
			104,
			104,
			104
		})]
		private HighLevelPlayer(Playlist playlist, global::com.quadazo.apptoolkit.shared.webapi.ApiClient apiClient, DownloadManager downloadManager, ItemPlaybackPositionStore itemPlaybackPositionStore, global::com.quadazo.apptoolkit.shared.drm.KeyExchangeStore keyExchangeStore, global::com.quadazo.apptoolkit.shared.drm.PdtbAuthorizationStore pdtbAuthorizationStore, global::com.quadazo.apptoolkit.shared.media.MediaPlayerFactory mediaPlayerFactory, global::com.quadazo.apptoolkit.shared.mainloop.DelayedCallScheduler scheduler)
			: base()
		{
			mDownloadAuthorizationSyncCancelable = null;
			mErrorMessage = null;
			mExtendedPauseCancelable = null;
			mExtendedPauseItemPosition = -1;
			mExtendedPausePlaylistPosition = -1;
			mExtendedPauseRunnable = new HighLevelPlayer.ExtendedPauseRunnable(this);
			mOnCompletionListeners = new global::java.util.ArrayList();
			mOnStateChangeListeners = new global::java.util.ArrayList();
			mPausedForTransientFocusLoss = false;
			mPlayer = null;
			mPlayerPrepared = false;
			mPlaylistPosition = -1;
			mPositionGetCancelable = null;
			mPositionGetErrorListener = new HighLevelPlayer.PositionGetErrorListener(this);
			mResumeOffer = null;
			mSendPositionCancelable = null;
			mSendPositionRunnable = new HighLevelPlayer.SendPositionRunnable(this);
			mStreamAuthorizationCancelable = null;
			mVolume = 1f;
			mPlaylist = playlist;
			mApiClient = apiClient;
			mDownloadManager = downloadManager;
			mItemPlaybackPositionStore = itemPlaybackPositionStore;
			mKeyExchangeStore = keyExchangeStore;
			mPdtbAuthorizationStore = pdtbAuthorizationStore;
			mPlayerFactory = mediaPlayerFactory;
			mScheduler = scheduler;
		}

		/// <summary>
		/// Static helper through which ExtendedPauseRunnable reaches the private extendedPause.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[LineNumberTable(35)]
		internal static void accessExtendedPause(HighLevelPlayer player)
		{
			player.extendedPause();
		}

		/// <summary>
		/// A non-positive duration means the server holds no usable position, so the start falls
		/// back to initialPositionNotAvailable. Otherwise position and duration go to
		/// gotInitialPosition for the item whose URL was queried.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			161,
			120,
			105,
			104,
			129,
			117
		})]
		private void onItemPositionGetResponse(int playlistPosition, ItemPlaybackPosition position)
		{
			if (position.getDuration() <= 0)
			{
				initialPositionNotAvailable();
				return;
			}
			gotInitialPosition(playlistPosition, position.getPosition(), position.getDuration());
		}

		/// <summary>
		/// In a recording sequence the saved position names a member by URL. The loop scans non-ad
		/// items by persistent index for a link with that URL and converts the match to an actual
		/// index; for example, a match at persistent index 2 passes getActualIndexFor(2). No match,
		/// or a non-positive duration, falls back to initialPositionNotAvailable.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			161,
			128,
			105,
			104,
			129,
			98,
			112,
			109,
			127,
			1,
			98,
			226,
			60,
			230,
			71,
			100,
			104,
			129,
			109,
			117
		})]
		private void onSequencePositionGetResponse(ItemPlaybackPosition position)
		{
			if (position.getDuration() <= 0)
			{
				initialPositionNotAvailable();
				return;
			}
			int persistentIndex = -1;
			for (int i = 0; i < mPlaylist.getNumberOfNonAdItems(); i++)
			{
				PlaylistItem itemAtPersistentIndex = mPlaylist.getItemAtPersistentIndex(i);
				if (itemAtPersistentIndex.getLink() != null && global::java.lang.String.instancehelper_equals(itemAtPersistentIndex.getLink().getUrl(), position.getSequenceMemberUrl()))
				{
					persistentIndex = i;
					break;
				}
			}
			if (persistentIndex == -1)
			{
				initialPositionNotAvailable();
			}
			else
			{
				gotInitialPosition(mPlaylist.getActualIndexFor(persistentIndex), position.getPosition(), position.getDuration());
			}
		}

		/// <summary>
		/// Opens a URL in a new player. For a local file URL carrying the content-id marker, stored
		/// user and content keys are registered with the factory first so the new player can
		/// decrypt. The listeners are attached before prepareAsync so that prepare, completion and
		/// error events for this player are caught.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			160,
			158,
			102,
			104,
			119,
			111,
			117,
			108,
			157,
			118,
			110,
			186,
			114,
			242,
			77,
			241,
			84,
			241,
			75,
			107,
			104
		})]
		private void gotFinalUrl(string url, int itemPosition)
		{
			string marker = "#pdtb-content-id=";
			int markerIndex = global::java.lang.String.instancehelper_indexOf(url, marker);
			// Only URLs starting with "file:" use the stores. Example:
			// "file:/a/b.dat#pdtb-content-id=X1" finds the marker at the '#', and the substring
			// from that index plus the marker's 17 characters is "X1". Other URLs carrying the
			// marker come from the stream chain, which registered the keys itself.
			if (markerIndex >= 0 && global::java.lang.String.instancehelper_startsWith(url, "file:"))
			{
				string contentId = global::java.lang.String.instancehelper_substring(url, markerIndex + global::java.lang.String.instancehelper_length(marker));
				if (mKeyExchangeStore != null && mKeyExchangeStore.exists())
				{
					global::com.quadazo.apptoolkit.shared.drm.KeyExchange keyExchange = mKeyExchangeStore.get();
					mPlayerFactory.addUserKeyEncryptedDer(keyExchange.getUserKeyName(), keyExchange.getDeviceKeyName(), keyExchange.getUserKeyEncryptedDer());
				}
				if (mPdtbAuthorizationStore != null && mPdtbAuthorizationStore.has(contentId))
				{
					global::com.quadazo.apptoolkit.shared.drm.PdtbAuthorization pdtbAuthorization = mPdtbAuthorizationStore.get(contentId);
					mPlayerFactory.addContentKeyEncrypted(contentId, pdtbAuthorization.getUserKeyName(), pdtbAuthorization.getContentKeyEncrypted());
				}
			}
			mPlayer = mPlayerFactory.newMediaPlayer(url);
			mPlayer.setOnPreparedListener(new HighLevelPlayer.PlayerPreparedListener(this, itemPosition));
			mPlayer.setOnCompletionListener(new HighLevelPlayer.PlayerCompletionListener(this));
			mPlayer.setOnErrorListener(new HighLevelPlayer.PlayerErrorListener(this));
			mPlayer.prepareAsync();
			// Listeners see a player that is preparing: canPlay is false now, because mPlayer
			// exists but is not yet prepared.
			onStateChange();
		}

		/// <summary>
		/// Commits a start point: clears the focus flag and the extended-pause snapshot and sets
		/// the index. It then uses the first source that applies, in this order: a direct URL, a
		/// downloaded copy, stream authorization, a recording URL. When none applies it throws a
		/// RuntimeException to its caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			161,
			25,
			103,
			103,
			103,
			103,
			114,
			104,
			114,
			127,
			29,
			114,
			99,
			103,
			99,
			102,
			110,
			250,
			85,
			193,
			120,
			122,
			111,
			117,
			148,
			144
		})]
		private void verifiedInitialPosition(int playlistPosition, int itemPosition, int itemDuration)
		{
			mPausedForTransientFocusLoss = false;
			mExtendedPausePlaylistPosition = -1;
			mExtendedPauseItemPosition = -1;
			mPlaylistPosition = playlistPosition;
			PlaylistItem itemAtActualIndex = mPlaylist.getItemAtActualIndex(mPlaylistPosition);
			if (itemAtActualIndex.getUrl() != null)
			{
				gotFinalUrl(itemAtActualIndex.getUrl(), itemPosition);
			}
			else if (itemAtActualIndex.getLink() != null && itemAtActualIndex.getLink().isDownloadable() && mDownloadManager != null && mDownloadManager.has(itemAtActualIndex.getLink()))
			{
				// A downloaded item whose authorization has expired is not played yet. The manager
				// syncs authorizations, and DownloadAuthorizationSyncRunnable checks again against
				// the time captured here. A missing authorization, or one without an expiration,
				// plays the local copy at once.
				DownloadAuthorization downloadAuthorization = mDownloadManager.getDownloadAuthorization(itemAtActualIndex.getLink());
				if (downloadAuthorization != null)
				{
					java.util.Date expiration = downloadAuthorization.getExpiration();
					if (expiration != null)
					{
						java.util.Date now = new java.util.Date();
						// Expired means now ≥ expiration, so an expiration equal to the current
						// time counts as expired.
						if (now.getTime() >= expiration.getTime())
						{
							mDownloadAuthorizationSyncCancelable = mDownloadManager.syncDownloadAuthorizations(new HighLevelPlayer.DownloadAuthorizationSyncRunnable(this, itemAtActualIndex, now, itemPosition));
							// Returning leaves mPlayer null and the sync cancelable set, so
							// canPlay stays false until the runnable finishes.
							return;
						}
					}
				}
				gotFinalUrl(mDownloadManager.getPlaybackUrl(itemAtActualIndex.getLink()), itemPosition);
			}
			else if (itemAtActualIndex.getLink() != null && itemAtActualIndex.getLink().getStreamAuthorizationUrl() != null)
			{
				// A stream needs keys and an encrypted file URL first, so playback continues
				// asynchronously in authorizeAndPlay's listener chain.
				authorizeAndPlay(itemAtActualIndex.getLink(), itemPosition);
			}
			else if (itemAtActualIndex.getLink() != null && itemAtActualIndex.getLink().getRecordingUrl() != null)
			{
				gotFinalUrl(itemAtActualIndex.getLink().getRecordingUrl(), itemPosition);
			}
			else
			{
				throw new global::java.lang.RuntimeException("can't get URL for playlist item");
			}
		}

		/// <summary>
		/// Iterates over a copy, so listeners that add or remove themselves during the callback do
		/// not disturb the loop.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			121,
			113,
			123,
			103,
			98
		})]
		private void onCompletion()
		{
			global::java.util.ArrayList list = new global::java.util.ArrayList(mOnCompletionListeners);
			global::java.util.Iterator iterator = list.iterator();
			while (iterator.hasNext())
			{
				HighLevelPlayer.OnCompletionListener onCompletionListener = (HighLevelPlayer.OnCompletionListener)iterator.next();
				onCompletionListener.onCompletion(this);
			}
		}

		/// <summary>
		/// Stops anything current, then asks the server where to start when no item is selected. It
		/// tries the sequence-level position URL first, then the first item in actual-index order
		/// that has its own position URL; only one request is made. With neither,
		/// initialPositionNotAvailable picks the snapshot or the list start. With an item already
		/// selected, that item plays from 0.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			161,
			149,
			102,
			108,
			127,
			21,
			113,
			232,
			74,
			232,
			109,
			105,
			114,
			104,
			129,
			117,
			100,
			111,
			105,
			105,
			236,
			74,
			236,
			109,
			109,
			115,
			104,
			225,
			1,
			235,
			160,
			66,
			136,
			144
		})]
		private void startPlayback()
		{
			stopPlayback();
			if (mPlaylistPosition == -1)
			{
				if (mPlaylist.getLinkList() != null && mPlaylist.getLinkList().isRecordingSequence() && mPlaylist.getLinkList().getPlaybackPositionUrl() != null)
				{
					string playbackPositionUrl = mPlaylist.getLinkList().getPlaybackPositionUrl();
					HighLevelPlayer.SequencePositionGetListener clientListener = new HighLevelPlayer.SequencePositionGetListener(this, playbackPositionUrl);
					HighLevelPlayer.SequencePositionGetErrorListener errorListener = new HighLevelPlayer.SequencePositionGetErrorListener(this, playbackPositionUrl);
					ItemPlaybackPositionGetRequest request = new ItemPlaybackPositionGetRequest(playbackPositionUrl, clientListener, errorListener);
					// The Cancelable is stored so stopPlayback can abort the lookup and canPlay
					// stays false while it runs.
					mPositionGetCancelable = mApiClient.performRequest(request);
					onStateChange();
					return;
				}
				for (int i = 0; i < mPlaylist.getNumberOfItems(); i++)
				{
					PlaylistItem itemAtActualIndex = mPlaylist.getItemAtActualIndex(i);
					if (itemAtActualIndex.getPlaybackPositionUrl() != null)
					{
						string playbackPositionUrl2 = itemAtActualIndex.getPlaybackPositionUrl();
						HighLevelPlayer.ItemPositionGetListener clientListener2 = new HighLevelPlayer.ItemPositionGetListener(this, i, playbackPositionUrl2);
						HighLevelPlayer.ItemPositionGetErrorListener errorListener2 = new HighLevelPlayer.ItemPositionGetErrorListener(this, playbackPositionUrl2, i);
						ItemPlaybackPositionGetRequest request2 = new ItemPlaybackPositionGetRequest(playbackPositionUrl2, clientListener2, errorListener2);
						mPositionGetCancelable = mApiClient.performRequest(request2);
						onStateChange();
						return;
					}
				}
				// No item has a position URL, so there is nothing to fetch.
				initialPositionNotAvailable();
			}
			else
			{
				// -1 marks an unknown duration; the item starts from its beginning.
				verifiedInitialPosition(mPlaylistPosition, 0, -1);
			}
		}

		/// <summary>
		/// Iterates over a copy, so a listener may register or unregister during notification.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			104,
			113,
			123,
			103,
			98
		})]
		private void onStateChange()
		{
			global::java.util.ArrayList list = new global::java.util.ArrayList(mOnStateChangeListeners);
			global::java.util.Iterator iterator = list.iterator();
			while (iterator.hasNext())
			{
				HighLevelPlayer.OnStateChangeListener onStateChangeListener = (HighLevelPlayer.OnStateChangeListener)iterator.next();
				onStateChangeListener.onStateChange(this);
			}
		}

		/// <summary>
		/// Cancels any pending timer first, so at most one periodic upload is queued.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			160,
			153,
			102,
			124
		})]
		private void scheduleSendPosition()
		{
			cancelSendPosition();
			mSendPositionCancelable = mScheduler.callAfterDelay(SEND_POSITION_INTERVAL, mSendPositionRunnable);
		}

		/// <summary>
		/// Uploads the current position and schedules the next upload. It reads mPlaylistPosition
		/// and mPlayer, so it must run before either is cleared. In sequence mode the record
		/// carries the member link's URL and is stored under the sequence URL. Otherwise an item
		/// without a position URL is skipped and no new timer is set, which ends periodic uploads
		/// for it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			160,
			69,
			114,
			127,
			27,
			127,
			13,
			104,
			159,
			9,
			232,
			72,
			231,
			69,
			127,
			5,
			104,
			129,
			104,
			129,
			127,
			2,
			104,
			158,
			234,
			72,
			232,
			69,
			124,
			104
		})]
		private void sendPosition()
		{
			PlaylistItem itemAtActualIndex = mPlaylist.getItemAtActualIndex(mPlaylistPosition);
			if (mPlaylist.getLinkList() != null && mPlaylist.getLinkList().isRecordingSequence() && mPlaylist.getLinkList().getPlaybackPositionUrl() != null)
			{
				ItemPlaybackPosition itemPlaybackPosition = new ItemPlaybackPosition(new java.util.Date(), itemAtActualIndex.getLink().getUrl(), mPlayer.getCurrentPosition(), mPlayer.getDuration());
				if (mItemPlaybackPositionStore != null)
				{
					// The local entry is written with false before the request; the PUT listener
					// rewrites it with true on success, and a failed PUT leaves the false entry.
					mItemPlaybackPositionStore.put(mPlaylist.getLinkList().getPlaybackPositionUrl(), itemPlaybackPosition, mPlaylist.getLink(), false);
				}
				HighLevelPlayer.SequencePositionPutListener clientListener = new HighLevelPlayer.SequencePositionPutListener(this, itemPlaybackPosition);
				HighLevelPlayer.SequencePositionPutErrorListener errorListener = new HighLevelPlayer.SequencePositionPutErrorListener(this);
				mApiClient.performRequest(new ItemPlaybackPositionPutRequest(mPlaylist.getLinkList().getPlaybackPositionUrl(), itemPlaybackPosition, clientListener, errorListener));
				// The reschedule means callers that want a single upload must call
				// cancelSendPosition afterwards, as pause and stopPlayback do.
				scheduleSendPosition();
				return;
			}
			if (itemAtActualIndex.getPlaybackPositionUrl() == null)
			{
				return;
			}
			ItemPlaybackPosition itemPlaybackPosition2 = new ItemPlaybackPosition(new java.util.Date(), mPlayer.getCurrentPosition(), mPlayer.getDuration());
			if (mItemPlaybackPositionStore != null)
			{
				mItemPlaybackPositionStore.put(itemAtActualIndex.getPlaybackPositionUrl(), itemPlaybackPosition2, mPlaylist.getLink(), false);
			}
			HighLevelPlayer.ItemPositionPutListener clientListener2 = new HighLevelPlayer.ItemPositionPutListener(this, itemAtActualIndex, itemPlaybackPosition2);
			HighLevelPlayer.ItemPositionPutErrorListener errorListener2 = new HighLevelPlayer.ItemPositionPutErrorListener(this);
			mApiClient.performRequest(new ItemPlaybackPositionPutRequest(itemAtActualIndex.getPlaybackPositionUrl(), itemPlaybackPosition2, clientListener2, errorListener2));
			scheduleSendPosition();
		}

		/// <summary>
		/// Fallback start when no saved position is usable. Example: after an extended pause at
		/// item 3, position 120000, play resumes there; with no snapshot it starts item 0 at 0.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			161,
			116,
			127,
			14
		})]
		private void initialPositionNotAvailable()
		{
			int playlistPosition = (mExtendedPausePlaylistPosition != -1) ? mExtendedPausePlaylistPosition : 0;
			int itemPosition = (mExtendedPauseItemPosition != -1) ? mExtendedPauseItemPosition : 0;
			verifiedInitialPosition(playlistPosition, itemPosition, -1);
		}

		/// <summary>
		/// Runs when the pause timer fires. The snapshot is taken before stopPlayback, which still
		/// needs mPlaylistPosition for its final sendPosition. Only then is the index cleared, so
		/// the next play() goes back through startPlayback and the remote lookup.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			162,
			56,
			108,
			104,
			145,
			102,
			103,
			104
		})]
		private void extendedPause()
		{
			mExtendedPausePlaylistPosition = mPlaylistPosition;
			if (mPlayer != null)
			{
				mExtendedPauseItemPosition = mPlayer.getCurrentPosition();
			}
			stopPlayback();
			mPlaylistPosition = -1;
			onStateChange();
		}

		/// <summary>
		/// Does nothing when no timer is pending, so callers may invoke it unconditionally.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			162,
			66,
			104,
			107,
			135
		})]
		private void cancelExtendedPause()
		{
			if (mExtendedPauseCancelable != null)
			{
				mExtendedPauseCancelable.cancel();
				mExtendedPauseCancelable = null;
			}
		}

		/// <summary>
		/// Does nothing when no upload is pending, so callers may invoke it unconditionally.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			160,
			146,
			104,
			107,
			135
		})]
		private void cancelSendPosition()
		{
			if (mSendPositionCancelable != null)
			{
				mSendPositionCancelable.cancel();
				mSendPositionCancelable = null;
			}
		}

		/// <summary>
		/// Turns a saved position into a start decision. A position within the first 1% of a known
		/// duration counts as not started: the same item's snapshot is used if there is one, and
		/// outside sequences the call is retried with position 0. Outside sequences, a position
		/// within the last 1% counts as finished, so the next item starts, wrapping to 0 after the
		/// last. Example, duration 600000: 5000 ≤ 6000 is near the start, and 594000 ≥ 594000 is
		/// near the end.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			160,
			221,
			110,
			103,
			114,
			112,
			97,
			127,
			0,
			107,
			129,
			127,
			10,
			112,
			109,
			129,
			107,
			193,
			126,
			104,
			129,
			127,
			30,
			239,
			93,
			104,
			129,
			107
		})]
		private void gotInitialPosition(int playlistPosition, int itemPosition, int itemDuration)
		{
			if (itemPosition > 0 && itemDuration > 0)
			{
				if (itemPosition <= itemDuration / 100)
				{
					if (mExtendedPausePlaylistPosition == playlistPosition && mExtendedPauseItemPosition != -1)
					{
						verifiedInitialPosition(playlistPosition, mExtendedPauseItemPosition, -1);
						return;
					}
					if (mPlaylist.getLinkList() == null || !mPlaylist.getLinkList().isRecordingSequence())
					{
						gotInitialPosition(playlistPosition, 0, -1);
						return;
					}
				}
				else if (itemPosition >= 99 * itemDuration / 100 && (mPlaylist.getLinkList() == null || !mPlaylist.getLinkList().isRecordingSequence()))
				{
					if (playlistPosition + 1 < mPlaylist.getNumberOfItems())
					{
						verifiedInitialPosition(playlistPosition + 1, 0, -1);
						return;
					}
					verifiedInitialPosition(0, 0, -1);
					return;
				}
			}
			// With nothing selected, landing on the first non-ad item (persistent index 0) at a
			// later actual index with position 0 is treated as having no saved progress, so
			// initialPositionNotAvailable picks the snapshot or index 0.
			if (mPlaylistPosition == -1 && playlistPosition > 0 && itemPosition == 0 && mPlaylist.getPersistentIndexFor(playlistPosition) == 0)
			{
				initialPositionNotAvailable();
				return;
			}
			// A real position, or any position in a sequence, that differs from the extended-pause
			// snapshot creates a resume offer and waits for the UI, unless the pause came from a
			// transient focus loss. A match with the snapshot continues the same session without
			// asking.
			if (itemPosition > 0 || (mPlaylist.getLinkList() != null && mPlaylist.getLinkList().isRecordingSequence()))
			{
				if (playlistPosition != mExtendedPausePlaylistPosition || itemPosition != mExtendedPauseItemPosition)
				{
					if (!mPausedForTransientFocusLoss)
					{
						mResumeOffer = new HighLevelPlayer.PendingResumeOffer(this, playlistPosition, itemPosition, itemDuration);
						onStateChange();
						return;
					}
				}
			}
			verifiedInitialPosition(playlistPosition, itemPosition, itemDuration);
		}

		/// <summary>
		/// Starts the chain of key exchange, then stream authorization, then PDTB authorization. A
		/// stored key exchange is fed straight to the listener, so the chain begins at once with
		/// the stream request; otherwise a key exchange request goes first. All three steps share
		/// one error listener.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			161,
			75,
			231,
			76,
			234,
			85,
			109,
			147,
			159,
			10
		})]
		private void authorizeAndPlay(Link link, int itemPosition)
		{
			HighLevelPlayer.StreamAuthorizationErrorListener errorListener = new HighLevelPlayer.StreamAuthorizationErrorListener(this);
			HighLevelPlayer.KeyExchangeListener clientListener = new HighLevelPlayer.KeyExchangeListener(this, link, itemPosition, errorListener);
			if (mKeyExchangeStore.exists())
			{
				clientListener.onResponse(mKeyExchangeStore.get());
				return;
			}
			com.quadazo.apptoolkit.shared.drm.KeyExchangeRequest request = new com.quadazo.apptoolkit.shared.drm.KeyExchangeRequest(link.getUserKeyUrl(), mKeyExchangeStore, "YOUR_PLAYER_KEY_NAME", clientListener, errorListener);
			mStreamAuthorizationCancelable = mApiClient.performRequest(request);
		}

		/// <summary>
		/// Returns to idle but keeps mPlaylistPosition. Pending lookups and authorizations are
		/// cancelled first so their callbacks cannot start a player. A prepared player reports its
		/// position, then pauses and stops; an unprepared one is only reset and released. The
		/// timers are cancelled last because sendPosition schedules a new upload, which must not
		/// outlive the player.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			160,
			117,
			104,
			107,
			135,
			104,
			107,
			135,
			104,
			107,
			135,
			104,
			104,
			102,
			107,
			139,
			107,
			107,
			135,
			103,
			102,
			102,
			104
		})]
		public void stopPlayback()
		{
			if (mPositionGetCancelable != null)
			{
				mPositionGetCancelable.cancel();
				mPositionGetCancelable = null;
			}
			if (mStreamAuthorizationCancelable != null)
			{
				mStreamAuthorizationCancelable.cancel();
				mStreamAuthorizationCancelable = null;
			}
			if (mDownloadAuthorizationSyncCancelable != null)
			{
				mDownloadAuthorizationSyncCancelable.cancel();
				mDownloadAuthorizationSyncCancelable = null;
			}
			if (mPlayer != null)
			{
				if (mPlayerPrepared)
				{
					// Must come before reset and release, since sendPosition reads the position
					// and duration from mPlayer.
					sendPosition();
					mPlayer.pause();
					mPlayer.stop();
				}
				mPlayer.reset();
				mPlayer.release();
				mPlayer = null;
			}
			mPlayerPrepared = false;
			cancelExtendedPause();
			cancelSendPosition();
			onStateChange();
		}

		/// <summary>
		/// True when no request is pending and either there is no player (play starts one) or a
		/// prepared player is not playing. Looking up, authorizing, syncing, preparing and playing
		/// all make it false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(664)]
		public bool canPlay()
		{
			return mPositionGetCancelable == null && mStreamAuthorizationCancelable == null && mDownloadAuthorizationSyncCancelable == null && (mPlayer == null || (mPlayerPrepared && !mPlayer.isPlaying()));
		}

		/// <summary>
		/// The exact complement of canPlay, so pause() is allowed during loading, where it cancels
		/// the load through stopPlayback.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(704)]
		public bool canPause()
		{
			return !canPlay();
		}

		/// <summary>
		/// Replaces any pending extended-pause timer with a new one that starts now.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			162,
			73,
			102,
			124
		})]
		private void scheduleExtendedPause()
		{
			cancelExtendedPause();
			mExtendedPauseCancelable = mScheduler.callAfterDelay(EXTENDED_PAUSE_DELAY, mExtendedPauseRunnable);
		}

		/// <summary>
		/// Throws IllegalStateException unless canPlay. Without a player it starts from scratch
		/// through startPlayback. With a paused, prepared player it resumes, restarts the periodic
		/// upload and cancels the pending extended pause.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			162,
			42,
			104,
			139,
			104,
			136,
			107,
			102,
			102,
			136
		})]
		public void play()
		{
			if (!canPlay())
			{
				throw new global::java.lang.IllegalStateException();
			}
			if (mPlayer == null)
			{
				startPlayback();
				return;
			}
			mPlayer.start();
			scheduleSendPosition();
			cancelExtendedPause();
			onStateChange();
		}

		/// <summary>
		/// A prepared player with a positive duration is paused in place: the position is sent, the
		/// upload that sendPosition just rescheduled is cancelled, and the extended-pause timer
		/// starts. Anything else, such as loading, authorizing or a player reporting no duration,
		/// is stopped outright and the selection cleared, so the next play() looks up the start
		/// again.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			162,
			82,
			104,
			139,
			126,
			107,
			102,
			102,
			136,
			102,
			103,
			135,
			104
		})]
		public void pause()
		{
			if (!canPause())
			{
				throw new global::java.lang.IllegalStateException();
			}
			if (mPlayer != null && mPlayerPrepared && mPlayer.getDuration() > 0)
			{
				mPlayer.pause();
				sendPosition();
				cancelSendPosition();
				scheduleExtendedPause();
			}
			else
			{
				stopPlayback();
				mPlaylistPosition = -1;
				// Only the item part of the snapshot is reset; mExtendedPausePlaylistPosition
				// keeps its value.
				mExtendedPauseItemPosition = -1;
			}
			onStateChange();
		}

		/// <summary>
		/// False when nothing is selected, so it can be called while idle.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			162,
			107,
			105,
			130
		})]
		public bool isInAdvertisement()
		{
			return mPlaylistPosition != -1 && mPlaylist.getItemAtActualIndex(mPlaylistPosition).isAdvertisement();
		}

		/// <summary>
		/// Seeking and track changes need a prepared player with a positive duration, outside an
		/// advertisement.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(755)]
		public bool canSeek()
		{
			return !isInAdvertisement() && mPlayer != null && mPlayerPrepared && mPlayer.getDuration() > 0;
		}

		/// <summary>
		/// Deletes the saved position on the server: the sequence-level URL if there is one, else
		/// the current item's. The listener gets onResponse(null) at once when there is no URL, and
		/// after the DELETE whether it succeeded or failed. A null listener is accepted, and the
		/// local store is not touched.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[Signature("(Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Ljava/lang/Void;>;)V")]
		[LineNumberTable(new byte[]
		{
			163,
			0,
			98,
			127,
			18,
			115,
			105,
			151,
			99,
			99,
			137,
			129,
			232,
			72,
			232,
			72,
			116
		})]
		public void rejectOldPosition(com.quadazo.apptoolkit.shared.http.client.Response.Listener clientListener)
		{
			string positionUrl = null;
			if (mPlaylist.getLinkList() != null && mPlaylist.getLinkList().isRecordingSequence() && mPlaylist.getLinkList().getPlaybackPositionUrl() != null)
			{
				positionUrl = mPlaylist.getLinkList().getPlaybackPositionUrl();
			}
			else if (mPlaylistPosition != -1)
			{
				positionUrl = mPlaylist.getItemAtActualIndex(mPlaylistPosition).getPlaybackPositionUrl();
			}
			if (positionUrl == null)
			{
				if (clientListener != null)
				{
					clientListener.onResponse(null);
				}
				return;
			}
			HighLevelPlayer.DeleteListener deleteListener = new HighLevelPlayer.DeleteListener(this, clientListener);
			HighLevelPlayer.DeleteErrorListener deleteErrorListener = new HighLevelPlayer.DeleteErrorListener(this, clientListener);
			mApiClient.performRequest(new com.quadazo.apptoolkit.shared.webapi.DeleteRequest(positionUrl, deleteListener, deleteErrorListener));
		}

		/// <summary>
		/// ArrayList allows duplicates, so adding the same listener twice makes it fire twice.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			95,
			109
		})]
		public void addOnStateChangeListener(HighLevelPlayer.OnStateChangeListener listener)
		{
			mOnStateChangeListeners.add(listener);
		}

		/// <summary>
		/// Removes one occurrence of the listener, if present.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			100,
			109
		})]
		public void removeOnStateChangeListener(HighLevelPlayer.OnStateChangeListener listener)
		{
			mOnStateChangeListeners.remove(listener);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			112,
			109
		})]
		public void addOnCompletionListener(HighLevelPlayer.OnCompletionListener listener)
		{
			mOnCompletionListeners.add(listener);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			117,
			109
		})]
		public void removeOnCompletionListener(HighLevelPlayer.OnCompletionListener listener)
		{
			mOnCompletionListeners.remove(listener);
		}

		public Playlist getPlaylist()
		{
			return mPlaylist;
		}

		/// <summary>
		/// True only when fully idle with nothing left to report: no player, no pending request, no
		/// extended-pause snapshot, no error and no resume offer.
		/// </summary>
		public bool canDiscard()
		{
			return mPlayer == null && mPositionGetCancelable == null && mStreamAuthorizationCancelable == null && mDownloadAuthorizationSyncCancelable == null && mExtendedPausePlaylistPosition == -1 && mErrorMessage == null && mResumeOffer == null;
		}

		/// <summary>
		/// Unlike canPlay, a paused but prepared player still counts as active.
		/// </summary>
		public bool isActive()
		{
			return mPlayer != null || mPositionGetCancelable != null || mStreamAuthorizationCancelable != null || mDownloadAuthorizationSyncCancelable != null;
		}

		/// <summary>
		/// Because canPause is !canPlay, exactly one of the two branches runs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			162,
			99,
			104,
			104,
			104,
			136
		})]
		public void playOrPause()
		{
			if (canPlay())
			{
				play();
			}
			else if (canPause())
			{
				pause();
			}
		}

		public int getPlaylistPosition()
		{
			return mPlaylistPosition;
		}

		/// <summary>
		/// Has no guard, so it needs a non-null mPlayer.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(746)]
		public int getDuration()
		{
			return mPlayer.getDuration();
		}

		/// <summary>
		/// Has no guard, so it needs a non-null mPlayer.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(751)]
		public int getCurrentPosition()
		{
			return mPlayer.getCurrentPosition();
		}

		/// <summary>
		/// Throws IllegalStateException unless canSeek.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			162,
			134,
			104,
			139,
			110
		})]
		public void seekTo(int position)
		{
			if (!canSeek())
			{
				throw new global::java.lang.IllegalStateException();
			}
			mPlayer.seekTo(position);
		}

		/// <summary>
		/// Throws unless canSeek. startPlayback with a selected index goes straight to
		/// verifiedInitialPosition at position 0, so either the previous item or the current one
		/// starts from its beginning. Item 0 always restarts.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			162,
			141,
			104,
			139,
			123,
			142,
			102,
			104
		})]
		public void previousTrack()
		{
			if (!canSeek())
			{
				throw new global::java.lang.IllegalStateException();
			}
			if (mPlaylistPosition > 0 && mPlayer.getCurrentPosition() <= PREVIOUS_TRACK_MAX_POSITION)
			{
				mPlaylistPosition--;
			}
			startPlayback();
			onStateChange();
		}

		/// <summary>
		/// Throws unless canSeek. On the last item nothing happens and no notification is sent.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			162,
			152,
			104,
			139,
			117,
			110,
			102,
			136
		})]
		public void nextTrack()
		{
			if (!canSeek())
			{
				throw new global::java.lang.IllegalStateException();
			}
			if (mPlaylistPosition + 1 < mPlaylist.getNumberOfItems())
			{
				mPlaylistPosition++;
				startPlayback();
				onStateChange();
			}
		}

		public string getErrorMessage()
		{
			return mErrorMessage;
		}

		/// <summary>
		/// Clearing the message lets canDiscard become true again.
		/// </summary>
		public void consumeErrorMessage()
		{
			mErrorMessage = null;
		}

		/// <summary>
		/// A permanent loss clears the transient flag first, so audioFocusGained will not resume
		/// playback afterwards.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			162,
			172,
			103,
			104,
			136
		})]
		public void audioFocusLost()
		{
			mPausedForTransientFocusLoss = false;
			if (canPause())
			{
				pause();
			}
		}

		/// <summary>
		/// Ducks to one fifth of the requested volume, for example 1.0 to 0.2; mVolume is
		/// unchanged, so audioFocusGained can restore it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			162,
			179,
			104,
			154
		})]
		public void audioFocusLostTransientCanDuck()
		{
			if (mPlayer != null)
			{
				mPlayer.setVolume(mVolume * 0.2f);
			}
		}

		/// <summary>
		/// Marks the pause as transient before pausing, so audioFocusGained resumes and
		/// gotInitialPosition skips a resume offer.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			162,
			185,
			104,
			103,
			136
		})]
		public void audioFocusLostTransient()
		{
			if (canPause())
			{
				mPausedForTransientFocusLoss = true;
				pause();
			}
		}

		/// <summary>
		/// Resumes only a transient pause, then restores the volume after any ducking.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			162,
			192,
			112,
			134,
			104,
			147
		})]
		public void audioFocusGained()
		{
			if (canPlay() && mPausedForTransientFocusLoss)
			{
				play();
			}
			if (mPlayer != null)
			{
				mPlayer.setVolume(mVolume);
			}
		}

		/// <summary>
		/// Stored even when it cannot be applied yet; PlayerPreparedListener applies mVolume once
		/// preparation ends.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			162,
			202,
			104,
			112,
			143
		})]
		public void setVolume(float volume)
		{
			mVolume = volume;
			if (mPlayer != null && mPlayerPrepared)
			{
				mPlayer.setVolume(volume);
			}
		}

		public HighLevelPlayer.ResumeOffer getResumeOffer()
		{
			return mResumeOffer;
		}

		/// <summary>
		/// Discards any extended-pause snapshot so the chosen item starts at 0 without a resume
		/// offer. Passing -1 instead leads startPlayback into the remote lookup.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			162,
			215,
			102,
			103,
			103,
			103,
			104
		})]
		public void startPlaybackAtPlaylistPosition(int playlistPosition)
		{
			stopPlayback();
			mExtendedPausePlaylistPosition = -1;
			mExtendedPauseItemPosition = -1;
			mPlaylistPosition = playlistPosition;
			startPlayback();
		}

		/// <summary>
		/// Keeps both indices pointing at the same items after removal. Removing the current index
		/// 2 of 5 moves playback to index 3, then the decrement after removeItem brings it back to
		/// 2, which now holds that same item. Removing index 1 while index 3 plays leaves 2;
		/// removing index 4 while index 2 plays changes nothing. Removing the last item while it
		/// plays ends with -1.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			162,
			224,
			105,
			102,
			102,
			103,
			103,
			126,
			110,
			136,
			135,
			134,
			105,
			103,
			135,
			108,
			114,
			142,
			114,
			142
		})]
		public void removePlaylistItem(int position)
		{
			if (mPlaylistPosition == position)
			{
				// A prepared player's position is saved before stopPlayback, which saves it
				// again; one still loading or failed has no position to save.
				if (mPlayer != null && mPlayerPrepared)
				{
					sendPosition();
				}
				stopPlayback();
				mExtendedPausePlaylistPosition = -1;
				mExtendedPauseItemPosition = -1;
				if (mPlaylistPosition != -1 && mPlaylistPosition + 1 < mPlaylist.getNumberOfItems())
				{
					mPlaylistPosition++;
					startPlayback();
				}
				else
				{
					mPlaylistPosition = -1;
				}
				onStateChange();
			}
			if (mExtendedPausePlaylistPosition == position)
			{
				mExtendedPausePlaylistPosition = -1;
				mExtendedPauseItemPosition = -1;
			}
			mPlaylist.removeItem(position);
			// Skipped when playback ended above with -1.
			if (mPlaylistPosition != -1 && position <= mPlaylistPosition)
			{
				mPlaylistPosition--;
			}
			// A snapshot at the removed item was already cleared above, so only snapshots after it
			// shift down.
			if (mExtendedPausePlaylistPosition != -1 && position <= mExtendedPausePlaylistPosition)
			{
				mExtendedPausePlaylistPosition--;
			}
		}

		/// <summary>
		/// Same deletion with no completion callback.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			162,
			251,
			105
		})]
		public void rejectOldPosition()
		{
			rejectOldPosition(null);
		}

		/// <summary>
		/// This and the following static helpers let the nested listener classes read and write
		/// private fields and call private methods; each setter returns the value it stored.
		/// </summary>
		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[LineNumberTable(35)]
		internal static global::com.quadazo.apptoolkit.shared.util.Cancelable accessSetPositionGetCancelable(HighLevelPlayer player, global::com.quadazo.apptoolkit.shared.util.Cancelable cancelable)
		{
			player.mPositionGetCancelable = cancelable;
			return cancelable;
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(35)]
		internal static void accessInitialPositionNotAvailable(HighLevelPlayer player)
		{
			player.initialPositionNotAvailable();
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(35)]
		internal static void accessSendPosition(HighLevelPlayer player)
		{
			player.sendPosition();
		}

		/// <summary>
		/// Overload with an extra argument that the body ignores; Factory passes null to reach the
		/// private constructor through it.
		/// </summary>
		[Modifiers(Modifiers.Synthetic)]
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(35)]
		internal HighLevelPlayer(Playlist playlist, global::com.quadazo.apptoolkit.shared.webapi.ApiClient apiClient, DownloadManager downloadManager, ItemPlaybackPositionStore itemPlaybackPositionStore, global::com.quadazo.apptoolkit.shared.drm.KeyExchangeStore keyExchangeStore, global::com.quadazo.apptoolkit.shared.drm.PdtbAuthorizationStore pdtbAuthorizationStore, global::com.quadazo.apptoolkit.shared.media.MediaPlayerFactory mediaPlayerFactory, global::com.quadazo.apptoolkit.shared.mainloop.DelayedCallScheduler scheduler, HighLevelPlayer.ExtendedPauseRunnable unused)
			: this(playlist, apiClient, downloadManager, itemPlaybackPositionStore, keyExchangeStore, pdtbAuthorizationStore, mediaPlayerFactory, scheduler)
		{
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[LineNumberTable(35)]
		internal static ItemPlaybackPositionStore accessItemPlaybackPositionStore(HighLevelPlayer player)
		{
			return player.mItemPlaybackPositionStore;
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[LineNumberTable(35)]
		internal static Playlist accessPlaylist(HighLevelPlayer player)
		{
			return player.mPlaylist;
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[LineNumberTable(35)]
		internal static com.quadazo.apptoolkit.shared.media.MediaPlayer accessPlayer(HighLevelPlayer player)
		{
			return player.mPlayer;
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[LineNumberTable(35)]
		internal static bool accessSetPlayerPrepared(HighLevelPlayer player, bool prepared)
		{
			player.mPlayerPrepared = prepared;
			return prepared;
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[LineNumberTable(35)]
		internal static float accessVolume(HighLevelPlayer player)
		{
			return player.mVolume;
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(35)]
		internal static void accessScheduleSendPosition(HighLevelPlayer player)
		{
			player.scheduleSendPosition();
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(35)]
		internal static void accessOnStateChange(HighLevelPlayer player)
		{
			player.onStateChange();
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[LineNumberTable(35)]
		internal static int accessSetExtendedPausePlaylistPosition(HighLevelPlayer player, int position)
		{
			player.mExtendedPausePlaylistPosition = position;
			return position;
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[LineNumberTable(35)]
		internal static int accessSetExtendedPauseItemPosition(HighLevelPlayer player, int position)
		{
			player.mExtendedPauseItemPosition = position;
			return position;
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[LineNumberTable(35)]
		internal static int accessPlaylistPosition(HighLevelPlayer player)
		{
			return player.mPlaylistPosition;
		}

		/// <summary>
		/// Post-increment: returns the old index and stores the old index plus one.
		/// </summary>
		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[LineNumberTable(35)]
		internal static int accessIncrementPlaylistPosition(HighLevelPlayer player)
		{
			int previous = player.mPlaylistPosition;
			player.mPlaylistPosition = previous + 1;
			return previous;
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(35)]
		internal static void accessStartPlayback(HighLevelPlayer player)
		{
			player.startPlayback();
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[LineNumberTable(35)]
		internal static int accessSetPlaylistPosition(HighLevelPlayer player, int position)
		{
			player.mPlaylistPosition = position;
			return position;
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(35)]
		internal static void accessOnCompletion(HighLevelPlayer player)
		{
			player.onCompletion();
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[LineNumberTable(35)]
		internal static string accessSetErrorMessage(HighLevelPlayer player, string errorMessage)
		{
			player.mErrorMessage = errorMessage;
			return errorMessage;
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[LineNumberTable(35)]
		internal static HighLevelPlayer.ResumeOffer accessSetResumeOffer(HighLevelPlayer player, HighLevelPlayer.ResumeOffer resumeOffer)
		{
			player.mResumeOffer = resumeOffer;
			return resumeOffer;
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(35)]
		internal static void accessVerifiedInitialPosition(HighLevelPlayer player, int playlistPosition, int itemPosition, int itemDuration)
		{
			player.verifiedInitialPosition(playlistPosition, itemPosition, itemDuration);
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[LineNumberTable(35)]
		internal static global::com.quadazo.apptoolkit.shared.util.Cancelable accessSetDownloadAuthorizationSyncCancelable(HighLevelPlayer player, global::com.quadazo.apptoolkit.shared.util.Cancelable cancelable)
		{
			player.mDownloadAuthorizationSyncCancelable = cancelable;
			return cancelable;
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[LineNumberTable(35)]
		internal static DownloadManager accessDownloadManager(HighLevelPlayer player)
		{
			return player.mDownloadManager;
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(35)]
		internal static void accessGotFinalUrl(HighLevelPlayer player, string url, int itemPosition)
		{
			player.gotFinalUrl(url, itemPosition);
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[LineNumberTable(35)]
		internal static global::com.quadazo.apptoolkit.shared.util.Cancelable accessSetStreamAuthorizationCancelable(HighLevelPlayer player, global::com.quadazo.apptoolkit.shared.util.Cancelable cancelable)
		{
			player.mStreamAuthorizationCancelable = cancelable;
			return cancelable;
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[LineNumberTable(35)]
		internal static com.quadazo.apptoolkit.shared.media.MediaPlayerFactory accessPlayerFactory(HighLevelPlayer player)
		{
			return player.mPlayerFactory;
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[LineNumberTable(35)]
		internal static com.quadazo.apptoolkit.shared.webapi.ApiClient accessApiClient(HighLevelPlayer player)
		{
			return player.mApiClient;
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(35)]
		internal static void accessOnSequencePositionGetResponse(HighLevelPlayer player, ItemPlaybackPosition position)
		{
			player.onSequencePositionGetResponse(position);
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(35)]
		internal static void accessOnItemPositionGetResponse(HighLevelPlayer player, int playlistPosition, ItemPlaybackPosition position)
		{
			player.onItemPositionGetResponse(playlistPosition, position);
		}

		/// <summary>
		/// Fired by the scheduler after EXTENDED_PAUSE_DELAY unless cancelled by play() or
		/// stopPlayback.
		/// </summary>
		[SpecialName]
		[EnclosingMethod(null, null, null)]
		internal class ExtendedPauseRunnable : global::java.lang.Object, global::java.lang.Runnable
		{
			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal HighLevelPlayer player;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(69)]
			internal ExtendedPauseRunnable(HighLevelPlayer player)
			{
				this.player = player;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(new byte[]
			{
				22,
				109
			})]
			public virtual void run()
			{
				HighLevelPlayer.accessExtendedPause(player);
			}
		}

		/// <summary>
		/// Stops playback on any player error, sets the generic message only when what is 1,
		/// notifies listeners and returns true to the player.
		/// </summary>
		[SpecialName]
		[EnclosingMethod(null, "gotFinalUrl", "(Ljava.lang.String;I)V")]
		internal class PlayerErrorListener : global::java.lang.Object, global::com.quadazo.apptoolkit.shared.media.MediaPlayer.OnErrorListener
		{
			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal HighLevelPlayer player;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(319)]
			internal PlayerErrorListener(HighLevelPlayer player)
			{
				this.player = player;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(new byte[]
			{
				160,
				208,
				107,
				100,
				145,
				107
			})]
			public virtual bool onError(com.quadazo.apptoolkit.shared.media.MediaPlayer mediaPlayer, int what, int extra)
			{
				player.stopPlayback();
				if (what == 1)
				{
					HighLevelPlayer.accessSetErrorMessage(player, "Zenrolio was unable to play this content.");
				}
				HighLevelPlayer.accessOnStateChange(player);
				return true;
			}
		}

		/// <summary>
		/// Holds the saved start point until the UI chooses. Each choice clears mResumeOffer first,
		/// so canDiscard and getResumeOffer reflect the decision before playback starts.
		/// </summary>
		[SpecialName]
		[EnclosingMethod(null, "gotInitialPosition", "(III)V")]
		internal class PendingResumeOffer : global::java.lang.Object, HighLevelPlayer.ResumeOffer
		{
			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal int playlistPosition;

			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal int itemPosition;

			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal int itemDuration;

			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal HighLevelPlayer player;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(359)]
			internal PendingResumeOffer(HighLevelPlayer player, int playlistPosition, int itemPosition, int itemDuration)
			{
				this.player = player;
				this.playlistPosition = playlistPosition;
				this.itemPosition = itemPosition;
				this.itemDuration = itemDuration;
			}

			public virtual int getPlaylistPosition()
			{
				return playlistPosition;
			}

			public virtual int getItemPosition()
			{
				return itemPosition;
			}

			public virtual int getItemDuration()
			{
				return itemDuration;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(new byte[]
			{
				161,
				4,
				109,
				127,
				0
			})]
			public virtual void resume()
			{
				HighLevelPlayer.accessSetResumeOffer(player, null);
				HighLevelPlayer.accessVerifiedInitialPosition(player, playlistPosition, itemPosition, itemDuration);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(new byte[]
			{
				161,
				9,
				109,
				117
			})]
			public virtual void restart()
			{
				HighLevelPlayer.accessSetResumeOffer(player, null);
				// Same item, from its beginning, with an unknown duration.
				HighLevelPlayer.accessVerifiedInitialPosition(player, playlistPosition, 0, -1);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(new byte[]
			{
				161,
				14,
				109,
				109
			})]
			public virtual void cancel()
			{
				HighLevelPlayer.accessSetResumeOffer(player, null);
				// Declining leaves the player idle with the selection unchanged.
				player.stopPlayback();
			}
		}

		/// <summary>
		/// Runs after the download manager's authorization sync. It clears the sync cancelable,
		/// then checks the link again. A missing authorization stops playback with one message. An
		/// expiration that is still at or before the time captured when the sync began stops
		/// playback with another. Otherwise the local copy plays from the saved item position.
		/// </summary>
		[SpecialName]
		[EnclosingMethod(null, "verifiedInitialPosition", "(III)V")]
		internal class DownloadAuthorizationSyncRunnable : global::java.lang.Object, global::java.lang.Runnable
		{
			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal PlaylistItem item;

			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal java.util.Date now;

			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal int itemPosition;

			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal HighLevelPlayer player;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(409)]
			internal DownloadAuthorizationSyncRunnable(HighLevelPlayer player, PlaylistItem item, java.util.Date now, int itemPosition)
			{
				this.player = player;
				this.item = item;
				this.now = now;
				this.itemPosition = itemPosition;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(new byte[]
			{
				161,
				42,
				109,
				124,
				99,
				107,
				113,
				109,
				129,
				103,
				118,
				107,
				113,
				109,
				129,
				127,
				15
			})]
			public virtual void run()
			{
				HighLevelPlayer.accessSetDownloadAuthorizationSyncCancelable(player, null);
				DownloadAuthorization downloadAuthorization = HighLevelPlayer.accessDownloadManager(player).getDownloadAuthorization(item.getLink());
				if (downloadAuthorization == null)
				{
					player.stopPlayback();
					HighLevelPlayer.accessSetErrorMessage(player, "You are no longer authorized to play this content.");
					HighLevelPlayer.accessOnStateChange(player);
					return;
				}
				java.util.Date expiration = downloadAuthorization.getExpiration();
				if (expiration != null && now.getTime() >= expiration.getTime())
				{
					player.stopPlayback();
					HighLevelPlayer.accessSetErrorMessage(player, "This content is currently unavailable because it has been too long since you've run Zenrolio with an Internet connection. Please connect to the Internet and try again.");
					HighLevelPlayer.accessOnStateChange(player);
					return;
				}
				HighLevelPlayer.accessGotFinalUrl(player, HighLevelPlayer.accessDownloadManager(player).getPlaybackUrl(item.getLink()), itemPosition);
			}
		}

		/// <summary>
		/// Shared by all three requests of the stream chain. It clears the chain cancelable so
		/// canPlay can turn true again, then shows the API error's own message or a generic one.
		/// </summary>
		[SpecialName]
		[EnclosingMethod(null, "authorizeAndPlay", "(Lcom.quadazo.apptoolkit.shared.content.Link;I)V")]
		internal class StreamAuthorizationErrorListener : global::java.lang.Object, global::com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener
		{
			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal HighLevelPlayer player;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(445)]
			internal StreamAuthorizationErrorListener(HighLevelPlayer player)
			{
				this.player = player;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(new byte[]
			{
				161,
				78,
				109,
				102,
				104,
				135,
				109,
				109
			})]
			public virtual void onErrorResponse(com.quadazo.apptoolkit.shared.http.client.HttpClientError error)
			{
				HighLevelPlayer.accessSetStreamAuthorizationCancelable(player, null);
				string text = "Zenrolio was unable to play this content.";
				if (error is com.quadazo.apptoolkit.shared.webapi.ApiError)
				{
					text = global::java.lang.Throwable.instancehelper_getMessage(error);
				}
				HighLevelPlayer.accessSetErrorMessage(player, text);
				HighLevelPlayer.accessOnStateChange(player);
			}
		}

		/// <summary>
		/// First step after the key exchange: registers the user key with the player factory, then
		/// requests stream authorization under the user key name. The new Cancelable replaces the
		/// chain handle so stopPlayback can abort this step.
		/// </summary>
		[SpecialName]
		[Signature("Ljava/lang/Object;Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Lcom/quadazo/apptoolkit/shared/drm/KeyExchange;>;")]
		[EnclosingMethod(null, "authorizeAndPlay", "(Lcom.quadazo.apptoolkit.shared.content.Link;I)V")]
		internal class KeyExchangeListener : global::java.lang.Object, global::com.quadazo.apptoolkit.shared.http.client.Response.Listener
		{
			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal Link link;

			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal int itemPosition;

			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener errorListener;

			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal HighLevelPlayer player;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(457)]
			internal KeyExchangeListener(HighLevelPlayer player, Link link, int itemPosition, com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener errorListener)
			{
				this.player = player;
				this.link = link;
				this.itemPosition = itemPosition;
				this.errorListener = errorListener;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(new byte[]
			{
				161,
				90,
				127,
				3,
				231,
				78,
				127,
				26
			})]
			public virtual void onResponse(com.quadazo.apptoolkit.shared.drm.KeyExchange keyExchange)
			{
				HighLevelPlayer.accessPlayerFactory(player).addUserKeyEncryptedDer(keyExchange.getUserKeyName(), keyExchange.getDeviceKeyName(), keyExchange.getUserKeyEncryptedDer());
				StreamAuthorizationListener clientListener = new StreamAuthorizationListener(this);
				HighLevelPlayer.accessSetStreamAuthorizationCancelable(player, HighLevelPlayer.accessApiClient(player).performRequest(new com.quadazo.apptoolkit.shared.drm.StreamAuthorizationRequest(link.getStreamAuthorizationUrl(), keyExchange.getUserKeyName(), clientListener, errorListener)));
			}

			[Modifiers(Modifiers.Public | Modifiers.Bridge | Modifiers.Synthetic)]
			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(457)]
			public virtual void onResponse(object response)
			{
				onResponse((com.quadazo.apptoolkit.shared.drm.KeyExchange)response);
			}

			/// <summary>
			/// Second step: requests PDTB authorization from the URL in the stream authorization
			/// and again replaces the chain handle.
			/// </summary>
			[SpecialName]
			[EnclosingMethod(null, "onResponse", "(Lcom.quadazo.apptoolkit.shared.drm.KeyExchange;)V")]
			[InnerClass(null, default(Modifiers))]
			[Signature("Ljava/lang/Object;Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Lcom/quadazo/apptoolkit/shared/drm/StreamAuthorization;>;")]
			internal class StreamAuthorizationListener : global::java.lang.Object, global::com.quadazo.apptoolkit.shared.http.client.Response.Listener
			{
				[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
				internal HighLevelPlayer.KeyExchangeListener keyExchangeListener;

				[MethodImpl(MethodImplOptions.NoInlining)]
				[LineNumberTable(new byte[]
				{
					161,
					94,
					232,
					72,
					127,
					31
				})]
				public virtual void onResponse(com.quadazo.apptoolkit.shared.drm.StreamAuthorization streamAuthorization)
				{
					PdtbAuthorizationListener clientListener = new PdtbAuthorizationListener(this, streamAuthorization);
					HighLevelPlayer.accessSetStreamAuthorizationCancelable(keyExchangeListener.player, HighLevelPlayer.accessApiClient(keyExchangeListener.player).performRequest(new com.quadazo.apptoolkit.shared.drm.PdtbAuthorizationRequest(streamAuthorization.getPdtbAuthorizationUrl(), null, clientListener, keyExchangeListener.errorListener)));
				}

				[MethodImpl(MethodImplOptions.NoInlining)]
				[LineNumberTable(461)]
				internal StreamAuthorizationListener(HighLevelPlayer.KeyExchangeListener keyExchangeListener)
				{
					this.keyExchangeListener = keyExchangeListener;
				}

				[Modifiers(Modifiers.Public | Modifiers.Bridge | Modifiers.Synthetic)]
				[MethodImpl(MethodImplOptions.NoInlining)]
				[LineNumberTable(461)]
				public virtual void onResponse(object response)
				{
					onResponse((com.quadazo.apptoolkit.shared.drm.StreamAuthorization)response);
				}

				/// <summary>
				/// Last step: registers the content key under the link's content id and clears the
				/// chain handle before gotFinalUrl, so canPlay depends on the player alone. The URL
				/// appends the marker and content id to the encrypted file URL; unless that URL
				/// starts with "file:", gotFinalUrl does not consult the stores.
				/// </summary>
				[SpecialName]
				[EnclosingMethod(null, "onResponse", "(Lcom.quadazo.apptoolkit.shared.drm.StreamAuthorization;)V")]
				[InnerClass(null, default(Modifiers))]
				[Signature("Ljava/lang/Object;Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Lcom/quadazo/apptoolkit/shared/drm/PdtbAuthorization;>;")]
				internal class PdtbAuthorizationListener : global::java.lang.Object, global::com.quadazo.apptoolkit.shared.http.client.Response.Listener
				{
					[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
					internal com.quadazo.apptoolkit.shared.drm.StreamAuthorization streamAuthorization;

					[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
					internal StreamAuthorizationListener streamAuthorizationListener;

					[MethodImpl(MethodImplOptions.NoInlining)]
					[LineNumberTable(new byte[]
					{
						161,
						97,
						127,
						28,
						119,
						127,
						70
					})]
					public virtual void onResponse(com.quadazo.apptoolkit.shared.drm.PdtbAuthorization pdtbAuthorization)
					{
						HighLevelPlayer.KeyExchangeListener keyExchangeListener = streamAuthorizationListener.keyExchangeListener;
						HighLevelPlayer.accessPlayerFactory(keyExchangeListener.player).addContentKeyEncrypted(keyExchangeListener.link.getDaisyContentId(), pdtbAuthorization.getUserKeyName(), pdtbAuthorization.getContentKeyEncrypted());
						HighLevelPlayer.accessSetStreamAuthorizationCancelable(keyExchangeListener.player, null);
						HighLevelPlayer.accessGotFinalUrl(keyExchangeListener.player, new global::java.lang.StringBuilder().append(streamAuthorization.getEncryptedFileUrl()).append("#pdtb-content-id=").append(keyExchangeListener.link.getDaisyContentId()).toString(), keyExchangeListener.itemPosition);
					}

					[MethodImpl(MethodImplOptions.NoInlining)]
					[LineNumberTable(464)]
					internal PdtbAuthorizationListener(StreamAuthorizationListener streamAuthorizationListener, com.quadazo.apptoolkit.shared.drm.StreamAuthorization streamAuthorization)
					{
						this.streamAuthorizationListener = streamAuthorizationListener;
						this.streamAuthorization = streamAuthorization;
					}

					[Modifiers(Modifiers.Public | Modifiers.Bridge | Modifiers.Synthetic)]
					[MethodImpl(MethodImplOptions.NoInlining)]
					[LineNumberTable(464)]
					public virtual void onResponse(object response)
					{
						onResponse((com.quadazo.apptoolkit.shared.drm.PdtbAuthorization)response);
					}
				}
			}
		}

		/// <summary>
		/// Clears the lookup handle before it processes the answer, which may start playback or
		/// raise an offer, then caches the server's answer under the sequence URL with true.
		/// </summary>
		[SpecialName]
		[Signature("Ljava/lang/Object;Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Lcom/quadazo/apptoolkit/shared/content/ItemPlaybackPosition;>;")]
		[EnclosingMethod(null, "startPlayback", "()V")]
		internal class SequencePositionGetListener : global::java.lang.Object, global::com.quadazo.apptoolkit.shared.http.client.Response.Listener
		{
			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal string url;

			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal HighLevelPlayer player;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(523)]
			internal SequencePositionGetListener(HighLevelPlayer player, string url)
			{
				this.player = player;
				this.url = url;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(new byte[]
			{
				161,
				156,
				109,
				108,
				109,
				159,
				11
			})]
			public virtual void onResponse(ItemPlaybackPosition position)
			{
				HighLevelPlayer.accessSetPositionGetCancelable(player, null);
				HighLevelPlayer.accessOnSequencePositionGetResponse(player, position);
				if (HighLevelPlayer.accessItemPlaybackPositionStore(player) != null)
				{
					HighLevelPlayer.accessItemPlaybackPositionStore(player).put(url, position, HighLevelPlayer.accessPlaylist(player).getLink(), true);
				}
			}

			[Modifiers(Modifiers.Public | Modifiers.Bridge | Modifiers.Synthetic)]
			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(523)]
			public virtual void onResponse(object response)
			{
				onResponse((ItemPlaybackPosition)response);
			}
		}

		/// <summary>
		/// Handles a failed sequence position lookup. A JSON body with forbid_playback true blocks
		/// playback and shows its "error" text, which may be null. Any other failure falls back to
		/// the cached local entry, or to initialPositionNotAvailable when there is none.
		/// </summary>
		[SpecialName]
		[EnclosingMethod(null, "startPlayback", "()V")]
		internal class SequencePositionGetErrorListener : global::java.lang.Object, global::com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener
		{
			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal string url;

			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal HighLevelPlayer player;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(533)]
			internal SequencePositionGetErrorListener(HighLevelPlayer player, string url)
			{
				this.player = player;
				this.url = url;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(new byte[]
			{
				161,
				166,
				109,
				159,
				28,
				118,
				98,
				98,
				102,
				104,
				103,
				109,
				105,
				109,
				137,
				134,
				98,
				102,
				99,
				109,
				127,
				18,
				225,
				70,
				226,
				60,
				98,
				109,
				98,
				205,
				109,
				154,
				131,
				100,
				141,
				141
			})]
			public virtual void onErrorResponse(com.quadazo.apptoolkit.shared.http.client.HttpClientError error)
			{
				HighLevelPlayer.accessSetPositionGetCancelable(player, null);
				// Only bodies whose Content-Type contains "json" are parsed; other failures go
				// straight to the local fallback.
				if (error != null && error.networkResponse != null && global::java.lang.String.instancehelper_indexOf((string)error.networkResponse.headers.get("Content-Type"), "json") >= 0)
				{
					try
					{
						com.quadazo.apptoolkit.shared.json.stream.JsonReader reader = new com.quadazo.apptoolkit.shared.json.stream.NonBufferedJsonReader(error.networkResponse.getBodyString());
						bool forbidPlayback = false;
						string text = null;
						reader.beginObject();
						while (reader.hasNext())
						{
							string name = reader.nextName();
							if (global::java.lang.String.instancehelper_equals(name, "forbid_playback"))
							{
								forbidPlayback = reader.nextBoolean();
							}
							else if (global::java.lang.String.instancehelper_equals(name, "error"))
							{
								text = reader.nextString();
							}
							else
							{
								reader.skipValue();
							}
						}
						reader.endObject();
						// Nothing is started: mPlayer stays null and mPlaylistPosition stays -1,
						// so the player is idle but holds the message.
						if (forbidPlayback)
						{
							HighLevelPlayer.accessSetErrorMessage(player, text);
							HighLevelPlayer.accessOnStateChange(player);
							return;
						}
					}
					catch (global::java.io.IOException ex)
					{
						// Parse failures are rethrown unchecked, so a malformed JSON body escapes
						// this listener instead of using the local fallback.
						throw new global::java.lang.RuntimeException(ex);
					}
					catch (global::com.quadazo.apptoolkit.shared.json.exception.JsonDeserializationException ex2)
					{
						throw new global::java.lang.RuntimeException(ex2);
					}
				}
				// A cached entry is handled exactly like a server answer, including the duration
				// and URL matching checks.
				ItemPlaybackPosition itemPlaybackPosition;
				if (HighLevelPlayer.accessItemPlaybackPositionStore(player) != null)
				{
					itemPlaybackPosition = HighLevelPlayer.accessItemPlaybackPositionStore(player).get(url);
				}
				else
				{
					itemPlaybackPosition = null;
				}
				if (itemPlaybackPosition == null)
				{
					HighLevelPlayer.accessInitialPositionNotAvailable(player);
					return;
				}
				HighLevelPlayer.accessOnSequencePositionGetResponse(player, itemPlaybackPosition);
			}
		}

		/// <summary>
		/// Clears the lookup handle, processes the answer for the item index it was created with,
		/// then caches the server's answer under that item's position URL with true.
		/// </summary>
		[SpecialName]
		[Signature("Ljava/lang/Object;Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Lcom/quadazo/apptoolkit/shared/content/ItemPlaybackPosition;>;")]
		[EnclosingMethod(null, "startPlayback", "()V")]
		internal class ItemPositionGetListener : global::java.lang.Object, global::com.quadazo.apptoolkit.shared.http.client.Response.Listener
		{
			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal int playlistPosition;

			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal string url;

			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal HighLevelPlayer player;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(588)]
			internal ItemPositionGetListener(HighLevelPlayer player, int playlistPosition, string url)
			{
				this.player = player;
				this.playlistPosition = playlistPosition;
				this.url = url;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(new byte[]
			{
				161,
				221,
				109,
				114,
				109,
				159,
				11
			})]
			public virtual void onResponse(ItemPlaybackPosition position)
			{
				HighLevelPlayer.accessSetPositionGetCancelable(player, null);
				HighLevelPlayer.accessOnItemPositionGetResponse(player, playlistPosition, position);
				if (HighLevelPlayer.accessItemPlaybackPositionStore(player) != null)
				{
					HighLevelPlayer.accessItemPlaybackPositionStore(player).put(url, position, HighLevelPlayer.accessPlaylist(player).getLink(), true);
				}
			}

			[Modifiers(Modifiers.Public | Modifiers.Bridge | Modifiers.Synthetic)]
			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(588)]
			public virtual void onResponse(object response)
			{
				onResponse((ItemPlaybackPosition)response);
			}
		}

		/// <summary>
		/// Same handling as the sequence version, except that the cached entry is matched to the
		/// item index captured when the request started.
		/// </summary>
		[SpecialName]
		[EnclosingMethod(null, "startPlayback", "()V")]
		internal class ItemPositionGetErrorListener : global::java.lang.Object, global::com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener
		{
			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal string url;

			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal int playlistPosition;

			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal HighLevelPlayer player;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(598)]
			internal ItemPositionGetErrorListener(HighLevelPlayer player, string url, int playlistPosition)
			{
				this.player = player;
				this.url = url;
				this.playlistPosition = playlistPosition;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(new byte[]
			{
				161,
				231,
				109,
				159,
				28,
				118,
				98,
				98,
				102,
				104,
				103,
				109,
				105,
				109,
				137,
				134,
				98,
				102,
				99,
				109,
				127,
				18,
				225,
				70,
				226,
				60,
				98,
				109,
				98,
				205,
				109,
				154,
				131,
				100,
				141,
				147
			})]
			public virtual void onErrorResponse(com.quadazo.apptoolkit.shared.http.client.HttpClientError error)
			{
				HighLevelPlayer.accessSetPositionGetCancelable(player, null);
				if (error != null && error.networkResponse != null && global::java.lang.String.instancehelper_indexOf((string)error.networkResponse.headers.get("Content-Type"), "json") >= 0)
				{
					try
					{
						com.quadazo.apptoolkit.shared.json.stream.JsonReader reader = new com.quadazo.apptoolkit.shared.json.stream.NonBufferedJsonReader(error.networkResponse.getBodyString());
						bool forbidPlayback = false;
						string text = null;
						reader.beginObject();
						while (reader.hasNext())
						{
							string name = reader.nextName();
							if (global::java.lang.String.instancehelper_equals(name, "forbid_playback"))
							{
								forbidPlayback = reader.nextBoolean();
							}
							else if (global::java.lang.String.instancehelper_equals(name, "error"))
							{
								text = reader.nextString();
							}
							else
							{
								reader.skipValue();
							}
						}
						reader.endObject();
						if (forbidPlayback)
						{
							HighLevelPlayer.accessSetErrorMessage(player, text);
							HighLevelPlayer.accessOnStateChange(player);
							return;
						}
					}
					catch (global::java.io.IOException ex)
					{
						throw new global::java.lang.RuntimeException(ex);
					}
					catch (global::com.quadazo.apptoolkit.shared.json.exception.JsonDeserializationException ex2)
					{
						throw new global::java.lang.RuntimeException(ex2);
					}
				}
				ItemPlaybackPosition itemPlaybackPosition;
				if (HighLevelPlayer.accessItemPlaybackPositionStore(player) != null)
				{
					itemPlaybackPosition = HighLevelPlayer.accessItemPlaybackPositionStore(player).get(url);
				}
				else
				{
					itemPlaybackPosition = null;
				}
				if (itemPlaybackPosition == null)
				{
					HighLevelPlayer.accessInitialPositionNotAvailable(player);
					return;
				}
				HighLevelPlayer.accessOnItemPositionGetResponse(player, playlistPosition, itemPlaybackPosition);
			}
		}

		/// <summary>
		/// Reports success to the optional client listener once the DELETE completes.
		/// </summary>
		[SpecialName]
		[Signature("Ljava/lang/Object;Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Ljava/lang/Void;>;")]
		[EnclosingMethod(null, "rejectOldPosition", "(Lcom.quadazo.apptoolkit.shared.http.client.Response$Listener;)V")]
		internal class DeleteListener : global::java.lang.Object, global::com.quadazo.apptoolkit.shared.http.client.Response.Listener
		{
			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal com.quadazo.apptoolkit.shared.http.client.Response.Listener clientListener;

			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal HighLevelPlayer player;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(894)]
			internal DeleteListener(HighLevelPlayer player, com.quadazo.apptoolkit.shared.http.client.Response.Listener clientListener)
			{
				this.player = player;
				this.clientListener = clientListener;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(new byte[]
			{
				163,
				15,
				104,
				142
			})]
			public virtual void onResponse(global::java.lang.Void response)
			{
				if (clientListener != null)
				{
					clientListener.onResponse(null);
				}
			}

			[Modifiers(Modifiers.Public | Modifiers.Bridge | Modifiers.Synthetic)]
			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(894)]
			public virtual void onResponse(object response)
			{
				onResponse((global::java.lang.Void)response);
			}
		}

		/// <summary>
		/// Clears the lookup handle and falls back to initialPositionNotAvailable for any failure.
		/// </summary>
		[SpecialName]
		[EnclosingMethod(null, null, null)]
		internal class PositionGetErrorListener : global::java.lang.Object, global::com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener
		{
			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal HighLevelPlayer player;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(87)]
			internal PositionGetErrorListener(HighLevelPlayer player)
			{
				this.player = player;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(new byte[]
			{
				40,
				109,
				109
			})]
			public virtual void onErrorResponse(com.quadazo.apptoolkit.shared.http.client.HttpClientError error)
			{
				HighLevelPlayer.accessSetPositionGetCancelable(player, null);
				HighLevelPlayer.accessInitialPositionNotAvailable(player);
			}
		}

		/// <summary>
		/// A failed DELETE is reported to the client listener as a success, so callers get one
		/// completion either way.
		/// </summary>
		[SpecialName]
		[EnclosingMethod(null, "rejectOldPosition", "(Lcom.quadazo.apptoolkit.shared.http.client.Response$Listener;)V")]
		internal class DeleteErrorListener : global::java.lang.Object, global::com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener
		{
			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal com.quadazo.apptoolkit.shared.http.client.Response.Listener clientListener;

			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal HighLevelPlayer player;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(902)]
			internal DeleteErrorListener(HighLevelPlayer player, com.quadazo.apptoolkit.shared.http.client.Response.Listener clientListener)
			{
				this.player = player;
				this.clientListener = clientListener;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(new byte[]
			{
				163,
				23,
				104,
				142
			})]
			public virtual void onErrorResponse(com.quadazo.apptoolkit.shared.http.client.HttpClientError error)
			{
				if (clientListener != null)
				{
					clientListener.onResponse(null);
				}
			}
		}

		/// <summary>
		/// Periodic upload; each run reschedules itself inside sendPosition until it is cancelled
		/// or an item without a position URL is reached.
		/// </summary>
		[SpecialName]
		[EnclosingMethod(null, null, null)]
		internal class SendPositionRunnable : global::java.lang.Object, global::java.lang.Runnable
		{
			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal HighLevelPlayer player;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(97)]
			internal SendPositionRunnable(HighLevelPlayer player)
			{
				this.player = player;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(new byte[]
			{
				50,
				109
			})]
			public virtual void run()
			{
				HighLevelPlayer.accessSendPosition(player);
			}
		}

		/// <summary>
		/// On success, rewrites the local entry under the sequence URL with true; the captured
		/// position is the one uploaded, not the current one.
		/// </summary>
		[SpecialName]
		[Signature("Ljava/lang/Object;Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Ljava/lang/Void;>;")]
		[EnclosingMethod(null, "sendPosition", "()V")]
		internal class SequencePositionPutListener : global::java.lang.Object, global::com.quadazo.apptoolkit.shared.http.client.Response.Listener
		{
			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal ItemPlaybackPosition position;

			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal HighLevelPlayer player;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(189)]
			internal SequencePositionPutListener(HighLevelPlayer player, ItemPlaybackPosition position)
			{
				this.player = player;
				this.position = position;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(new byte[]
			{
				160,
				78,
				109,
				159,
				31
			})]
			public virtual void onResponse(global::java.lang.Void response)
			{
				if (HighLevelPlayer.accessItemPlaybackPositionStore(player) != null)
				{
					HighLevelPlayer.accessItemPlaybackPositionStore(player).put(HighLevelPlayer.accessPlaylist(player).getLinkList().getPlaybackPositionUrl(), position, HighLevelPlayer.accessPlaylist(player).getLink(), true);
				}
			}

			[Modifiers(Modifiers.Public | Modifiers.Bridge | Modifiers.Synthetic)]
			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(189)]
			public virtual void onResponse(object response)
			{
				onResponse((global::java.lang.Void)response);
			}
		}

		/// <summary>
		/// Failures are ignored; the local entry keeps the false written before the request.
		/// </summary>
		[SpecialName]
		[EnclosingMethod(null, "sendPosition", "()V")]
		internal class SequencePositionPutErrorListener : global::java.lang.Object, global::com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener
		{
			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal HighLevelPlayer player;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(197)]
			internal SequencePositionPutErrorListener(HighLevelPlayer player)
			{
				this.player = player;
			}

			public virtual void onErrorResponse(com.quadazo.apptoolkit.shared.http.client.HttpClientError error)
			{
			}
		}

		/// <summary>
		/// Keyed by the item captured at send time, so a track change or removal in the meantime
		/// still updates that item's URL.
		/// </summary>
		[SpecialName]
		[Signature("Ljava/lang/Object;Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Ljava/lang/Void;>;")]
		[EnclosingMethod(null, "sendPosition", "()V")]
		internal class ItemPositionPutListener : global::java.lang.Object, global::com.quadazo.apptoolkit.shared.http.client.Response.Listener
		{
			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal PlaylistItem item;

			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal ItemPlaybackPosition position;

			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal HighLevelPlayer player;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(213)]
			internal ItemPositionPutListener(HighLevelPlayer player, PlaylistItem item, ItemPlaybackPosition position)
			{
				this.player = player;
				this.item = item;
				this.position = position;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(new byte[]
			{
				160,
				102,
				109,
				159,
				21
			})]
			public virtual void onResponse(global::java.lang.Void response)
			{
				if (HighLevelPlayer.accessItemPlaybackPositionStore(player) != null)
				{
					HighLevelPlayer.accessItemPlaybackPositionStore(player).put(item.getPlaybackPositionUrl(), position, HighLevelPlayer.accessPlaylist(player).getLink(), true);
				}
			}

			[Modifiers(Modifiers.Public | Modifiers.Bridge | Modifiers.Synthetic)]
			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(213)]
			public virtual void onResponse(object response)
			{
				onResponse((global::java.lang.Void)response);
			}
		}

		/// <summary>
		/// Failures are ignored; the local entry keeps the false written before the request.
		/// </summary>
		[SpecialName]
		[EnclosingMethod(null, "sendPosition", "()V")]
		internal class ItemPositionPutErrorListener : global::java.lang.Object, global::com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener
		{
			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal HighLevelPlayer player;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(221)]
			internal ItemPositionPutErrorListener(HighLevelPlayer player)
			{
				this.player = player;
			}

			public virtual void onErrorResponse(com.quadazo.apptoolkit.shared.http.client.HttpClientError error)
			{
			}
		}

		/// <summary>
		/// Seeks before start so playback begins at the saved point instead of at 0. It marks the
		/// player prepared, applies the stored volume, and starts the periodic upload.
		/// </summary>
		[SpecialName]
		[EnclosingMethod(null, "gotFinalUrl", "(Ljava.lang.String;I)V")]
		internal class PlayerPreparedListener : global::java.lang.Object, global::com.quadazo.apptoolkit.shared.media.MediaPlayer.OnPreparedListener
		{
			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal int itemPosition;

			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal HighLevelPlayer player;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(286)]
			internal PlayerPreparedListener(HighLevelPlayer player, int itemPosition)
			{
				this.player = player;
				this.itemPosition = itemPosition;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(new byte[]
			{
				160,
				175,
				105,
				150,
				109,
				112,
				123,
				107,
				109
			})]
			public virtual void onPrepared(com.quadazo.apptoolkit.shared.media.MediaPlayer mediaPlayer)
			{
				if (itemPosition > 0)
				{
					HighLevelPlayer.accessPlayer(player).seekTo(itemPosition);
				}
				HighLevelPlayer.accessSetPlayerPrepared(player, true);
				HighLevelPlayer.accessPlayer(player).start();
				HighLevelPlayer.accessPlayer(player).setVolume(HighLevelPlayer.accessVolume(player));
				HighLevelPlayer.accessScheduleSendPosition(player);
				HighLevelPlayer.accessOnStateChange(player);
			}
		}

		[SpecialName]
		[EnclosingMethod(null, "gotFinalUrl", "(Ljava.lang.String;I)V")]
		internal class PlayerCompletionListener : global::java.lang.Object, global::com.quadazo.apptoolkit.shared.media.MediaPlayer.OnCompletionListener
		{
			[Modifiers(Modifiers.Final | Modifiers.Synthetic)]
			internal HighLevelPlayer player;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(299)]
			internal PlayerCompletionListener(HighLevelPlayer player)
			{
				this.player = player;
			}

			/// <summary>
			/// Sends the final position, then stops; stopPlayback reports once more because the
			/// player is still marked prepared. It clears the snapshot and advances to the next
			/// item. After the last item it clears the selection and notifies completion listeners
			/// before the state listeners.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(new byte[]
			{
				160,
				188,
				111,
				107,
				107,
				109,
				109,
				127,
				14,
				108,
				111,
				107,
				145,
				109,
				139,
				109
			})]
			public virtual void onCompletion(com.quadazo.apptoolkit.shared.media.MediaPlayer mediaPlayer)
			{
				global::java.lang.System.@out.println("onCompletion");
				HighLevelPlayer.accessSendPosition(player);
				player.stopPlayback();
				HighLevelPlayer.accessSetExtendedPausePlaylistPosition(player, -1);
				HighLevelPlayer.accessSetExtendedPauseItemPosition(player, -1);
				if (HighLevelPlayer.accessPlaylistPosition(player) != -1 && HighLevelPlayer.accessPlaylistPosition(player) + 1 < HighLevelPlayer.accessPlaylist(player).getNumberOfItems())
				{
					HighLevelPlayer.accessIncrementPlaylistPosition(player);
					global::java.lang.System.@out.println("starting playback of next item");
					HighLevelPlayer.accessStartPlayback(player);
					global::java.lang.System.@out.println("started playback of next item");
				}
				else
				{
					HighLevelPlayer.accessSetPlaylistPosition(player, -1);
					HighLevelPlayer.accessOnCompletion(player);
				}
				HighLevelPlayer.accessOnStateChange(player);
			}
		}

		/// <summary>
		/// Holds the services shared by all players; each newPlayer call builds an independent
		/// player for one playlist.
		/// </summary>
		public sealed class Factory : global::java.lang.Object
		{
			[Modifiers(Modifiers.Private | Modifiers.Final)]
			private com.quadazo.apptoolkit.shared.webapi.ApiClient mApiClient;

			[Modifiers(Modifiers.Private | Modifiers.Final)]
			private DownloadManager mDownloadManager;

			[Modifiers(Modifiers.Private | Modifiers.Final)]
			private ItemPlaybackPositionStore mItemPlaybackPositionStore;

			[Modifiers(Modifiers.Private | Modifiers.Final)]
			private global::com.quadazo.apptoolkit.shared.drm.KeyExchangeStore mKeyExchangeStore;

			[Modifiers(Modifiers.Private | Modifiers.Final)]
			private global::com.quadazo.apptoolkit.shared.media.MediaPlayerFactory mMediaPlayerFactory;

			[Modifiers(Modifiers.Private | Modifiers.Final)]
			private global::com.quadazo.apptoolkit.shared.drm.PdtbAuthorizationStore mPdtbAuthorizationStore;

			[Modifiers(Modifiers.Private | Modifiers.Final)]
			private global::com.quadazo.apptoolkit.shared.mainloop.DelayedCallScheduler mScheduler;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(new byte[]
			{
				66,
				104,
				103,
				103,
				103,
				104,
				104,
				104,
				104
			})]
			public Factory(global::com.quadazo.apptoolkit.shared.webapi.ApiClient apiClient, DownloadManager downloadManager, ItemPlaybackPositionStore itemPlaybackPositionStore, global::com.quadazo.apptoolkit.shared.drm.KeyExchangeStore keyExchangeStore, global::com.quadazo.apptoolkit.shared.media.MediaPlayerFactory mediaPlayerFactory, global::com.quadazo.apptoolkit.shared.drm.PdtbAuthorizationStore pdtbAuthorizationStore, global::com.quadazo.apptoolkit.shared.mainloop.DelayedCallScheduler scheduler)
				: base()
			{
				mApiClient = apiClient;
				mDownloadManager = downloadManager;
				mItemPlaybackPositionStore = itemPlaybackPositionStore;
				mKeyExchangeStore = keyExchangeStore;
				mMediaPlayerFactory = mediaPlayerFactory;
				mPdtbAuthorizationStore = pdtbAuthorizationStore;
				mScheduler = scheduler;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(128)]
			public HighLevelPlayer newPlayer(Playlist playlist)
			{
				// The null argument selects the internal constructor overload, which forwards to
				// the private one.
				return new HighLevelPlayer(playlist, mApiClient, mDownloadManager, mItemPlaybackPositionStore, mKeyExchangeStore, mPdtbAuthorizationStore, mMediaPlayerFactory, mScheduler, null);
			}
		}

		/// <summary>
		/// Called after each state change; listeners read the player through its public queries.
		/// </summary>
		public interface OnStateChangeListener
		{
			void onStateChange(HighLevelPlayer hlp);
		}

		/// <summary>
		/// Called only when playback runs past the last playlist item.
		/// </summary>
		public interface OnCompletionListener
		{
			void onCompletion(HighLevelPlayer hlp);
		}

		/// <summary>
		/// Pending choice about a saved position: resume at it, restart the item, or cancel and
		/// stay idle.
		/// </summary>
		public interface ResumeOffer
		{
			int getPlaylistPosition();

			int getItemPosition();

			int getItemDuration();

			void resume();

			void restart();

			void cancel();
		}
	}
}
