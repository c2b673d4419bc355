/*
 * Follows one recording from the download queue to a finished file. start either downloads a URL
 * the link already has, downloads the plain recording URL, or first gathers authorizations. That
 * chain gets a key exchange from the store or the server, waits for the download manager to sync
 * download authorizations, asks for a download authorization and then a PDTB authorization, and
 * only then downloads the encrypted file. Server replies arrive through small listener classes
 * that drop them once canceled. Progress, errors, cancel and finish update the fields and notify
 * state-change listeners, and getPlaylist builds what to play from the link list or the single
 * link.
 */
namespace com.quadazo.apptoolkit.shared.content
{
    using com.quadazo.apptoolkit.shared.drm;
    using com.quadazo.apptoolkit.shared.http.client;
    using com.quadazo.apptoolkit.shared.webapi;
    using com.quadazo.apptoolkit.shared.download;

    /// <summary>
    /// A recording that is currently in the download queue, being downloaded, or downloaded.
    /// </summary>
    /// <remarks>
    /// You can discard this object after the download is done or canceled.
    /// <para>This object is accessed by the download thread, and should therefore only be accessed by that thread.</para>
    /// </remarks>
    internal sealed class RecordingDownload : ContentDownload
    {
        /// <summary>
        /// Set true by start and onProgress and never cleared in this class, so a finished or
        /// canceled download still reports active.
        /// </summary>
        bool mActive;
        Link mLink;
        LinkList mLinkList;
        readonly ApiClient mApiClient;
        readonly DownloadManager mDownloadManager;
        readonly KeyExchangeStore mKeyExchangeStore;
        readonly PdtbAuthorizationStore mPdtbAuthorizationStore;
        /// <summary>
        /// Once true, every response listener and onError/onProgress ignore late callbacks.
        /// </summary>
        bool mCanceled;
        DownloadTask mTask;
        bool mDone;
        /// <summary>
        /// A non-null value is what hasFailed reports, whether it came from an HTTP error or from
        /// onError.
        /// </summary>
        java.lang.Exception mError;
        /// <summary>
        /// -1 means no progress has been reported yet; getProgress treats any value of zero or less
        /// as no progress.
        /// </summary>
        long mTotalBytesWritten = -1L;
        long mTotalBytesExpected = -1L;
        readonly java.util.ArrayList mOnStateChangeListeners;
        /// <summary>
        /// Kept between the download authorization and the PDTB authorization, because
        /// gotPdtbAuthorization receives only the PDTB authorization and needs this URL to start
        /// the file download.
        /// </summary>
        string mEncryptedFileUrl;

        readonly Response.Listener mKeyExchangeResponseListener;
        readonly Response.Listener mDownloadAuthorizationResponseListener;
        readonly Response.Listener mPdtbAuthorizationResponseListener;
        readonly Response.ErrorListener mErrorListener;

        internal RecordingDownload(Link link, LinkList linkList, ApiClient apiClient, DownloadManager downloadManager, KeyExchangeStore keyExchangeStore, PdtbAuthorizationStore pdtbAuthorizationStore)
        {
            // Each listener is built once and reused by every request this download makes, and
            // each holds this object as its owner.
            mDownloadAuthorizationResponseListener = new DownloadAuthorizationResponseListener(this);
            mErrorListener = new ErrorResponseListener(this);
            mKeyExchangeResponseListener = new KeyExchangeResponseListener(this);
            mOnStateChangeListeners = new java.util.ArrayList();
            mPdtbAuthorizationResponseListener = new PdtbAuthorizationResponseListener(this);
            mLink = link;
            mLinkList = linkList;
            mApiClient = apiClient;
            mDownloadManager = downloadManager;
            mKeyExchangeStore = keyExchangeStore;
            mPdtbAuthorizationStore = pdtbAuthorizationStore;
        }

        public override void addOnStateChangeListener(OnStateChangeListener listener)
        {
            mOnStateChangeListeners.add(listener);
        }

        public override void removeOnStateChangeListener(OnStateChangeListener listener)
        {
            mOnStateChangeListeners.remove(listener);
        }

        internal void setLinkList(LinkList linkList)
        {
            mLinkList = linkList;
        }

        private class KeyExchangeResponseListener : Response.Listener
        {
            readonly RecordingDownload mOwner;

            internal KeyExchangeResponseListener(RecordingDownload owner)
            {
                mOwner = owner;
            }

            /// <summary>
            /// Drops the reply if cancel ran while the request was in flight, so a canceled
            /// download never moves on to the next step.
            /// </summary>
            public virtual void onResponse(KeyExchange response)
            {
                if (mOwner.mCanceled)
                {
                    return;
                }
                mOwner.gotKeyExchange(response);
            }

            /// <summary>
            /// Entry point used through the untyped interface; the cast throws if the reply is of
            /// another type.
            /// </summary>
            public virtual void onResponse(object response)
            {
                onResponse((KeyExchange)response);
            }
        }

        private class DownloadAuthorizationResponseListener : Response.Listener
        {
            readonly RecordingDownload mOwner;

            internal DownloadAuthorizationResponseListener(RecordingDownload owner)
            {
                mOwner = owner;
            }

            public virtual void onResponse(DownloadAuthorization response)
            {
                if (mOwner.mCanceled)
                {
                    return;
                }
                mOwner.gotDownloadAuthorization(response);
            }

            public virtual void onResponse(object response)
            {
                onResponse((DownloadAuthorization)response);
            }
        }

        private class PdtbAuthorizationResponseListener : Response.Listener
        {
            readonly RecordingDownload mOwner;

            internal PdtbAuthorizationResponseListener(RecordingDownload owner)
            {
                mOwner = owner;
            }

            public virtual void onResponse(PdtbAuthorization response)
            {
                if (mOwner.mCanceled)
                {
                    return;
                }
                mOwner.gotPdtbAuthorization(response);
            }

            public virtual void onResponse(object response)
            {
                onResponse((PdtbAuthorization)response);
            }
        }

        private class ErrorResponseListener : Response.ErrorListener
        {
            readonly RecordingDownload mOwner;

            internal ErrorResponseListener(RecordingDownload owner)
            {
                mOwner = owner;
            }

            /// <summary>
            /// Any HTTP error in the authorization chain ends the download as failed; unlike
            /// onError this path does not check mDone.
            /// </summary>
            public virtual void onErrorResponse(HttpClientError error)
            {
                if (mOwner.mCanceled)
                {
                    return;
                }
                mOwner.mError = error;
                mOwner.finish();
            }
        }

        public override Link getLink()
        {
            return mLink;
        }

        /// <summary>
        /// Repeated calls do nothing. The running task is canceled before finish, so finish marks
        /// the download done with mError unchanged and hasFailed stays false unless an error was
        /// already recorded.
        /// </summary>
        public override void cancel()
        {
            if (mCanceled)
            {
                return;
            }
            mCanceled = true;
            if (mTask != null)
            {
                mTask.cancel();
                mTask = null;
            }
            finish();
        }

        public override bool isActive()
        {
            return mActive;
        }

        public override bool isDone()
        {
            return mDone;
        }

        public override bool hasFailed()
        {
            return (mError != null);
        }

        public override java.lang.Exception getError()
        {
            return mError;
        }

        /// <summary>
        /// Listeners are told the download is active before any path is chosen, so they see the
        /// change even while authorizations are still pending.
        /// </summary>
        internal void start()
        {
            mActive = true;
            onStateChange();

            // A link that already carries a download URL goes straight to it;
            // startAudioFileDownload may then return without a new task if the downloader is
            // persistent.
            if (mLink.getDownloadUrl() != null)
            {
                startAudioFileDownload(mLink.getDownloadUrl());
                return;
            }

            // Without a DAISY content id no authorization is needed, and the plain recording URL
            // is downloaded.
            if (mLink.getDaisyContentId() == null)
            {
                startAudioFileDownload(mLink.getRecordingUrl());
                return;
            }

            // A stored key exchange skips the network request; otherwise the request gets the
            // store along with both listeners.
            if (mKeyExchangeStore.exists())
            {
                KeyExchange keyExchange = mKeyExchangeStore.get();
                gotKeyExchange(keyExchange);
            }
            else
            {
                mApiClient.performRequest(new KeyExchangeRequest(mLink.getUserKeyUrl(), mKeyExchangeStore, "DAISY.us-quadazo.player", mKeyExchangeResponseListener, mErrorListener));
            }
        }

        private void gotKeyExchange(KeyExchange keyExchange)
        {
            // The chain pauses here and continues in syncedDownloadAuthorizations only when the
            // download manager runs the runnable.
            mDownloadManager.syncDownloadAuthorizations(new SyncedDownloadAuthorizationsRunnable(this, keyExchange));
        }

        private class SyncedDownloadAuthorizationsRunnable : java.lang.Runnable
        {
            readonly RecordingDownload mOwner;
            readonly KeyExchange mKeyExchange;

            internal SyncedDownloadAuthorizationsRunnable(RecordingDownload owner, KeyExchange keyExchange)
            {
                mOwner = owner;
                mKeyExchange = keyExchange;
            }

            public virtual void run()
            {
                mOwner.syncedDownloadAuthorizations(mKeyExchange);
            }
        }

        private void syncedDownloadAuthorizations(KeyExchange keyExchange)
        {
            // The user key name from the key exchange identifies the user in the download
            // authorization request.
            mApiClient.performRequest(new DownloadAuthorizationRequest(mLink.getDownloadAuthorizationUrl(), keyExchange.getUserKeyName(), mDownloadAuthorizationResponseListener, mErrorListener));
        }

        private void gotDownloadAuthorization(DownloadAuthorization downloadAuthorization)
        {
            // withDownloadAuthorization returns a link that is assigned back, so the authorization
            // travels with mLink from here on.
            mLink = mLink.withDownloadAuthorization(downloadAuthorization);
            mEncryptedFileUrl = downloadAuthorization.getEncryptedFileUrl();
            mApiClient.performRequest(new com.quadazo.apptoolkit.shared.drm.PdtbAuthorizationRequest(downloadAuthorization.getPdtbAuthorizationUrl(), mPdtbAuthorizationStore, mPdtbAuthorizationResponseListener, mErrorListener));
        }

        private void gotPdtbAuthorization(PdtbAuthorization authorization)
        {
            // The authorization value itself is not used; reaching this point only means the
            // encrypted file may now be fetched.
            startAudioFileDownload(mEncryptedFileUrl);
        }

        private void startAudioFileDownload(string url)
        {
            // If the persistent downloader is used and the link already holds this same URL, the
            // method returns without starting a task or saving, and mTask stays as it was (null
            // unless setTask assigned one).
            if (mDownloadManager.isDownloaderPersistent() && mLink.getDownloadUrl() != null && string.Equals(mLink.getDownloadUrl(), url))
            {
                return;
            }

            mTask = mDownloadManager.startDownloadTask(this, url);

            // The URL is written onto the link before savePending, so the saved pending state
            // includes the URL being downloaded.
            mLink = mLink.withDownloadUrl(url);

            mDownloadManager.savePending();

            onStateChange();
        }

        internal void setTask(DownloadTask task)
        {
            mTask = task;
        }

        public override bool isCanceled()
        {
            return mCanceled;
        }

        internal void onError(java.lang.Exception error)
        {
            // Errors that come after cancel or finish are ignored, so the first outcome stays the
            // recorded one.
            if (mCanceled || mDone)
            {
                return;
            }
            mError = error;
            finish();
        }

        /// <summary>
        /// Clears the task, reports this download to the manager as done, and then notifies
        /// listeners. It has no guard of its own; callers rely on mCanceled and mDone checks.
        /// </summary>
        internal void finish()
        {
            mDone = true;
            mTask = null;
            mDownloadManager.done(this);
            onStateChange();
        }

        /// <summary>
        /// Stale progress after cancel or finish is dropped so the recorded byte counts stay final.
        /// </summary>
        internal void onProgress(long totalBytesWritten, long totalBytesExpected)
        {
            if (mCanceled || mDone)
            {
                return;
            }
            mActive = true;
            mTotalBytesWritten = totalBytesWritten;
            mTotalBytesExpected = totalBytesExpected;

            onStateChange();
        }

        private void onStateChange()
        {
            // Listeners are iterated over a copy, so one can add or remove listeners during its
            // callback without disturbing the loop.
            java.util.ArrayList listeners = new java.util.ArrayList(mOnStateChangeListeners);
            java.util.Iterator iterator = listeners.iterator();
            while (iterator.hasNext())
            {
                OnStateChangeListener listener = (OnStateChangeListener)iterator.next();
                listener.onStateChange(this);
            }
        }

        public override Playlist getPlaylist()
        {
            if (mLinkList != null && mLinkList.isRecordingSequence())
            {
                // Omit links that we're not able to download (which are usually links
                // that we're unable to download due to insufficient permissions).
                LinkList linkList = mLinkList;
                java.util.ArrayList items = new java.util.ArrayList();
                java.util.Iterator iterator = linkList.getItems().iterator();
                while (iterator.hasNext())
                {
                    Link link = (Link)iterator.next();
                    // Only links the manager already has or has queued stay in the playlist.
                    if (mDownloadManager.has(link) || mDownloadManager.isInQueue(link))
                    {
                        items.add(link);
                    }
                }
                linkList = linkList.withItems(items);
                // Find the index of our link.
                int activePos = -1;
                for (int i = 0; i < linkList.getItems().size(); ++i)
                {
                    Link link = (Link)linkList.getItems().get(i);
                    // Links are matched by URL; activePos stays -1 if this recording's own link
                    // was filtered out or is missing.
                    if (string.Equals(link.getUrl(), mLink.getUrl()))
                    {
                        activePos = i;
                        break;
                    }
                }
                return new Playlist(linkList, true, activePos);
            }

            java.util.ArrayList items2 = new java.util.ArrayList();
            items2.add(new PlaylistItem(mLink));
            // Outside a recording sequence, the playlist holds this link alone.
            return new Playlist(mLink, items2, true/* continuous */, null, null);
        }

        internal long getTotalBytesWritten()
        {
            return mTotalBytesWritten;
        }

        internal long getTotalBytesExpected()
        {
            // Found that sometimes we never get the final progress value, which meant that the
            // recording never showed up. Now it will show up with what we think is the download
            // size regardless of whether we get the final progress update.
            if (mTotalBytesExpected <= 0 && mLink.getDownloadSize() != -1)
            {
                // Example: no progress yet (-1) and a download size of 5000 gives 5000 here; a
                // download size of -1 falls through and returns -1.
                return mLink.getDownloadSize();
            }
            return mTotalBytesExpected;
        }

        public override double getProgress()
        {
            // Example: 2500 of 10000 bytes gives 0.25; before any progress report both are -1, so
            // 0 is returned. Unlike getTotalBytesExpected, this does not fall back to the link's
            // download size.
            if (mTotalBytesExpected <= 0)
            {
                return 0;
            }
            return ((double)mTotalBytesWritten) / mTotalBytesExpected;
        }
    }
}
