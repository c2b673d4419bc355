/*
 * Keeps one ordered queue of recording downloads, starts only its head through the Downloader, and
 * records each finished recording in the download index. The constructor rebuilds the queue from
 * the pending-downloads store and regroups restored recordings of a fully covered recording
 * sequence into one sequence download. enqueue and enqueueSequence add to the queue, and the
 * Downloader's task callbacks are routed back to the owning RecordingDownload through a task map.
 * A download calls done() when it ends, which saves the queue, commits or cleans up its index
 * entry and starts the next head; onStateChange separately tells registered listeners of failure
 * or completion. Removal cascades from a category to its children, deletes server-side
 * authorizations and drops an emptied parent category, and logout or authorization sync removes
 * content that has a Daisy content id or lost its authorization.
 */
using System;
using System.Collections;

using com.quadazo.apptoolkit.shared.download;
using com.quadazo.apptoolkit.shared.drm;
using com.quadazo.apptoolkit.shared.http.client;
using com.quadazo.apptoolkit.shared.mainloop;
using com.quadazo.apptoolkit.shared.util;
using com.quadazo.apptoolkit.shared.webapi;

namespace com.quadazo.apptoolkit.shared.content
{
	/// <summary>
	/// Serves both as the Downloader's listener and as the state-change listener of each download
	/// it tracks, so task events and download state changes both arrive in this one object.
	/// </summary>
	public sealed class DownloadManager : java.lang.Object, com.quadazo.apptoolkit.shared.download.DownloadListener, com.quadazo.apptoolkit.shared.content.ContentDownload.OnStateChangeListener
	{
		/// <summary>
		/// Called from onStateChange, once per tracked download that fails or finishes; a canceled
		/// download produces no callback.
		/// </summary>
		public interface Listener
		{
			void onDownloadFailed(com.quadazo.apptoolkit.shared.content.ContentDownload cd);

			void onDownloadComplete(com.quadazo.apptoolkit.shared.content.ContentDownload cd);
		}

		private com.quadazo.apptoolkit.shared.webapi.ApiClient mApiClient;

		private com.quadazo.apptoolkit.shared.download.Downloader mDownloader;

		/// <summary>
		/// Maps each DownloadTask to its RecordingDownload. Entries are added by startDownloadTask
		/// or lazily by getDownloadByTask, and removed when the task fails or completes.
		/// </summary>
		private java.util.HashMap mDownloadsByTask = new java.util.HashMap();

		private com.quadazo.apptoolkit.shared.content.DownloadIndex mIndex;

		private com.quadazo.apptoolkit.shared.drm.KeyExchangeStore mKeyExchangeStore;

		private com.quadazo.apptoolkit.shared.content.LinkListStore mLinkListStore;

		/// <summary>
		/// Registered Listener objects; onStateChange notifies a copy of this list.
		/// </summary>
		private java.util.ArrayList mListeners = new java.util.ArrayList();

		private com.quadazo.apptoolkit.shared.drm.PdtbAuthorizationStore mPdtbAuthorizationStore;

		/// <summary>
		/// Persisted copy of the queue's links, rewritten by savePending after each queue change so
		/// the constructor can rebuild the queue later.
		/// </summary>
		private com.quadazo.apptoolkit.shared.content.LinkSequenceStore mPendingDownloadsStore;

		/// <summary>
		/// RecordingDownloads in order; index 0 is the one that has been started and later entries
		/// wait. Queued links also count in getAllLinks and isInQueue.
		/// </summary>
		private java.util.ArrayList mQueue = new java.util.ArrayList();

		private com.quadazo.apptoolkit.shared.mainloop.DelayedCallScheduler mScheduler;

		/// <summary>
		/// Sequence downloads keyed by the sequence list's URL. getCurrentDownload checks this map
		/// before the queue, and stopTrackingDownload removes the entry.
		/// </summary>
		private java.util.HashMap mSequenceDownloads = new java.util.HashMap();

		public DownloadManager(com.quadazo.apptoolkit.shared.webapi.ApiClient apiClient, com.quadazo.apptoolkit.shared.download.DownloaderFactory downloaderFactory, com.quadazo.apptoolkit.shared.content.DownloadIndex index, com.quadazo.apptoolkit.shared.drm.KeyExchangeStore keyExchangeStore, LinkListStore linkListStore, com.quadazo.apptoolkit.shared.drm.PdtbAuthorizationStore pdtbAuthorizationStore, LinkSequenceStore pendingDownloadsStore, com.quadazo.apptoolkit.shared.mainloop.DelayedCallScheduler scheduler)
		{
			mApiClient = apiClient;
			// Passing this makes the Downloader report task progress and results to the
			// DownloadListener methods below.
			mDownloader = downloaderFactory.newDownloader(this);
			mIndex = index;
			mKeyExchangeStore = keyExchangeStore;
			mLinkListStore = linkListStore;
			mPdtbAuthorizationStore = pdtbAuthorizationStore;
			mPendingDownloadsStore = pendingDownloadsStore;
			mScheduler = scheduler;
			// Logout triggers removeAllProtected through this listener.
			mApiClient.addOnLogoutListener(new DownloadManager.LogoutListener(this));
			// Restored recordings are grouped by sequence URL here, so each sequence is judged
			// only after the whole pending list has been read and queued.
			java.util.HashMap recordingsBySequenceUrl = new java.util.HashMap();
			java.util.Iterator enumerator = mPendingDownloadsStore.getLinks().iterator();
			while (enumerator.hasNext())
			{
				com.quadazo.apptoolkit.shared.content.Link link = (com.quadazo.apptoolkit.shared.content.Link)enumerator.next();
				// Restored recordings start with no link list; the grouped ones receive their list
				// below.
				com.quadazo.apptoolkit.shared.content.RecordingDownload recordingDownload = new com.quadazo.apptoolkit.shared.content.RecordingDownload(link, null, mApiClient, this, mKeyExchangeStore, mPdtbAuthorizationStore);
				mQueue.add(recordingDownload);
				string parentCategoryUrl = link.getParentCategoryUrl();
				// A recording is grouped only when its parent category is stored, is a recording
				// sequence and already has an index entry; any other recording is tracked on its
				// own right away.
				if (parentCategoryUrl != null && mLinkListStore.has(parentCategoryUrl) && mLinkListStore.get(parentCategoryUrl).isRecordingSequence() && mIndex.has(new com.quadazo.apptoolkit.shared.content.Link("", parentCategoryUrl)))
				{
					if (!recordingsBySequenceUrl.containsKey(parentCategoryUrl))
					{
						recordingsBySequenceUrl.put(parentCategoryUrl, new java.util.ArrayList());
					}
					((java.util.ArrayList)recordingsBySequenceUrl.get(parentCategoryUrl)).add(recordingDownload);
				}
				else
				{
					recordingDownload.addOnStateChangeListener(this);
				}
			}
			java.util.Iterator enumerator2 = recordingsBySequenceUrl.entrySet().iterator();
			while (enumerator2.hasNext())
			{
				java.util.Map.Entry entry = (java.util.Map.Entry)enumerator2.next();
				string sequenceUrl = (string)entry.getKey();
				java.util.ArrayList arrayList = (java.util.ArrayList)entry.getValue();
				com.quadazo.apptoolkit.shared.content.LinkList list = mLinkListStore.get(sequenceUrl);
				java.util.Iterator enumerator3 = arrayList.iterator();
				while (enumerator3.hasNext())
				{
					com.quadazo.apptoolkit.shared.content.RecordingDownload recordingDownload2 = (com.quadazo.apptoolkit.shared.content.RecordingDownload)enumerator3.next();
					recordingDownload2.setLinkList(list);
				}
				com.quadazo.apptoolkit.shared.content.Link sequenceLink = new com.quadazo.apptoolkit.shared.content.Link(list.getName(), list.getUrl(), "category");
				// Becomes false as soon as one downloadable item of the list is neither in the
				// index nor in the queue.
				bool allDownloadedOrQueued = true;
				java.util.Iterator enumerator4 = list.getItems().iterator();
				while (enumerator4.hasNext())
				{
					com.quadazo.apptoolkit.shared.content.Link link2 = (com.quadazo.apptoolkit.shared.content.Link)enumerator4.next();
					// Example: a sequence of three downloadable items with one indexed and two
					// queued stays grouped; a fourth downloadable item that is neither splits the
					// group back into single recordings.
					if (link2.isDownloadable() && !has(link2) && !isInQueue(link2))
					{
						allDownloadedOrQueued = false;
						break;
					}
				}
				if (allDownloadedOrQueued)
				{
					// In this branch the manager listens only to the sequence, not to its
					// recordings, so state changes of the group arrive through the sequence
					// download.
					com.quadazo.apptoolkit.shared.content.RecordingSequenceDownload recordingSequenceDownload = new com.quadazo.apptoolkit.shared.content.RecordingSequenceDownload(list, sequenceLink, arrayList, this);
					recordingSequenceDownload.addOnStateChangeListener(this);
					mSequenceDownloads.put(list.getUrl(), recordingSequenceDownload);
				}
				else
				{
					// Without full coverage, each recording is tracked alone, as in the ungrouped
					// case.
					java.util.Iterator enumerator5 = arrayList.iterator();
					while (enumerator5.hasNext())
					{
						com.quadazo.apptoolkit.shared.content.RecordingDownload recordingDownload3 = (com.quadazo.apptoolkit.shared.content.RecordingDownload)enumerator5.next();
						recordingDownload3.addOnStateChangeListener(this);
					}
				}
			}
			// Starts only the restored head; the rest wait until done() advances the queue.
			if (mQueue.size() > 0)
			{
				startNext();
			}
		}

		/// <summary>
		/// Runs the whole removal cascade and commits the index once at the end.
		/// </summary>
		public void remove(com.quadazo.apptoolkit.shared.content.Link link)
		{
			removeNoCommit(link);
			mIndex.commit();
		}

		/// <summary>
		/// Uses the index's stored copy when there is one, so the checks below read the stored
		/// authorization URL, content id, type and parent URL.
		/// </summary>
		private void removeNoCommit(com.quadazo.apptoolkit.shared.content.Link link)
		{
			com.quadazo.apptoolkit.shared.content.Link link2 = mIndex.get(link);
			if (link2 != null)
			{
				link = link2;
			}
			// Queue entries are matched by URL, not by object identity.
			for (int i = 0; i < mQueue.size(); i++)
			{
				com.quadazo.apptoolkit.shared.content.RecordingDownload recordingDownload = (com.quadazo.apptoolkit.shared.content.RecordingDownload)mQueue.get(i);
				if (recordingDownload.getLink().getUrl().Equals(link.getUrl()))
				{
					// Only the head of the queue is running. A waiting entry is dropped, also from the
					// pending store, and cleanup continues below; the running one is canceled, and
					// this call removes nothing else.
					if (i != 0)
					{
						mQueue.remove(i);
						savePending();
						break;
					}
					recordingDownload.cancel();
					return;
				}
			}
			// Fire-and-forget: both response listeners have empty bodies, so local removal goes on
			// whatever the server answers.
			if (link.getDownloadAuthorizationInstanceUrl() != null)
			{
				DownloadManager.AuthorizationDeleteListener onResponse = new DownloadManager.AuthorizationDeleteListener(this);
				DownloadManager.AuthorizationDeleteErrorListener onErrorResponse = new DownloadManager.AuthorizationDeleteErrorListener(this);
				mApiClient.performRequest(new DownloadAuthorizationDeleteRequest(link.getDownloadAuthorizationInstanceUrl(), onResponse, onErrorResponse));
			}
			if (link.getDaisyContentId() != null && mPdtbAuthorizationStore.has(link.getDaisyContentId()))
			{
				mPdtbAuthorizationStore.remove(link.getDaisyContentId());
			}
			// For a category, each child with this parent URL is collected into a separate list
			// and then removed recursively; getAllLinks includes the queue, so queued children are
			// dropped or canceled too.
			if (link.getType() != null && link.getType().Equals("category"))
			{
				java.util.ArrayList arrayList = new java.util.ArrayList();
				java.util.Iterator enumerator = getAllLinks().iterator();
				while (enumerator.hasNext())
				{
					com.quadazo.apptoolkit.shared.content.Link link3 = (com.quadazo.apptoolkit.shared.content.Link)enumerator.next();
					if (link3.getParentCategoryUrl() != null && link3.getParentCategoryUrl().Equals(link.getUrl()))
					{
						arrayList.add(link3);
					}
				}
				enumerator = arrayList.iterator();
				while (enumerator.hasNext())
				{
					com.quadazo.apptoolkit.shared.content.Link link4 = (com.quadazo.apptoolkit.shared.content.Link)enumerator.next();
					removeNoCommit(link4);
				}
			}
			else
			{
				// Only a non-category link has an audio file to delete.
				mIndex.removeAudioFile(link);
			}
			mIndex.remove(link);
			// The parent category is dropped once no indexed or queued link still names it as
			// parent. Example: removing the last of two downloaded recordings leaves a count of 0,
			// since this link has already left the index, and the category goes too.
			if (link.getParentCategoryUrl() != null)
			{
				com.quadazo.apptoolkit.shared.content.Link parentLink = new com.quadazo.apptoolkit.shared.content.Link("", link.getParentCategoryUrl(), "category");
				if (mIndex.has(parentLink) && getDownloadedRecordingCountForSequence(parentLink) == 0)
				{
					mIndex.remove(parentLink);
				}
			}
		}

		/// <summary>
		/// Collects every indexed link with a Daisy content id plus those links' indexed parent
		/// categories, removes the children first and the parents after, then commits once.
		/// </summary>
		private void removeAllProtected()
		{
			java.util.ArrayList protectedLinks = new java.util.ArrayList();
			java.util.ArrayList parentLinks = new java.util.ArrayList();
			java.util.Iterator enumerator = mIndex.getAllLinks().iterator();
			while (enumerator.hasNext())
			{
				com.quadazo.apptoolkit.shared.content.Link link = (com.quadazo.apptoolkit.shared.content.Link)enumerator.next();
				if (link.getDaisyContentId() == null)
				{
					continue;
				}
				if (link.getParentCategoryUrl() != null)
				{
					com.quadazo.apptoolkit.shared.content.Link link2 = new com.quadazo.apptoolkit.shared.content.Link("test", link.getParentCategoryUrl());
					if (mIndex.has(link2))
					{
						parentLinks.add(link2);
					}
				}
				protectedLinks.add(link);
			}
			enumerator = protectedLinks.iterator();
			while (enumerator.hasNext())
			{
				com.quadazo.apptoolkit.shared.content.Link link3 = (com.quadazo.apptoolkit.shared.content.Link)enumerator.next();
				removeNoCommit(link3);
			}
			enumerator = parentLinks.iterator();
			while (enumerator.hasNext())
			{
				com.quadazo.apptoolkit.shared.content.Link link4 = (com.quadazo.apptoolkit.shared.content.Link)enumerator.next();
				removeNoCommit(link4);
			}
			mIndex.commit();
		}

		/// <summary>
		/// Callers check that the queue is non-empty first, because get(0) on an empty
		/// java.util.ArrayList throws.
		/// </summary>
		private void startNext()
		{
			com.quadazo.apptoolkit.shared.content.RecordingDownload recordingDownload = (com.quadazo.apptoolkit.shared.content.RecordingDownload)mQueue.get(0);
			recordingDownload.start();
		}

		/// <summary>
		/// Rewrites the stored list from the whole queue in its current order, running head
		/// included.
		/// </summary>
		internal void savePending()
		{
			java.util.ArrayList arrayList = new java.util.ArrayList();
			java.util.Iterator enumerator = mQueue.iterator();
			while (enumerator.hasNext())
			{
				com.quadazo.apptoolkit.shared.content.RecordingDownload recordingDownload = (com.quadazo.apptoolkit.shared.content.RecordingDownload)enumerator.next();
				arrayList.add(recordingDownload.getLink());
			}
			mPendingDownloadsStore.setLinks(arrayList);
		}

		/// <summary>
		/// The new download starts right away only when it is the sole entry; otherwise done()
		/// starts it later. No state-change listener is added here, so each caller decides what to
		/// observe.
		/// </summary>
		private com.quadazo.apptoolkit.shared.content.RecordingDownload enqueueInternal(com.quadazo.apptoolkit.shared.content.Link link, LinkList list)
		{
			com.quadazo.apptoolkit.shared.content.RecordingDownload result = new com.quadazo.apptoolkit.shared.content.RecordingDownload(link, list, mApiClient, this, mKeyExchangeStore, mPdtbAuthorizationStore);
			mQueue.add(result);
			savePending();
			if (mQueue.size() == 1)
			{
				startNext();
			}
			return result;
		}

		/// <summary>
		/// Example: audio URL U with content id C gives U#pdtb-content-id=C; without a content id
		/// the audio URL is returned unchanged.
		/// </summary>
		public string getPlaybackUrl(com.quadazo.apptoolkit.shared.content.Link link)
		{
			string url = getAudioFileUrl(link);
			if (link.getDaisyContentId() != null)
			{
				url = new java.lang.StringBuilder().append(url).append("#pdtb-content-id=").append(link.getDaisyContentId()).toString();
			}
			return url;
		}

		public string getAudioFileUrl(com.quadazo.apptoolkit.shared.content.Link link)
		{
			return mIndex.getAudioFileUrl(link);
		}

		/// <summary>
		/// Reads the authorization from the index's stored copy of the link, not from the caller's
		/// copy.
		/// </summary>
		public DownloadAuthorization getDownloadAuthorization(com.quadazo.apptoolkit.shared.content.Link link)
		{
			return mIndex.get(link).getDownloadAuthorization();
		}

		/// <summary>
		/// Returns a new list, index links first and then queued links, so callers can change the
		/// index or queue while iterating it.
		/// </summary>
		public java.lang.Iterable getAllLinks()
		{
			java.util.ArrayList arrayList = new java.util.ArrayList();
			java.util.Iterator enumerator = mIndex.getAllLinks().iterator();
			while (enumerator.hasNext())
			{
				com.quadazo.apptoolkit.shared.content.Link link = (com.quadazo.apptoolkit.shared.content.Link)enumerator.next();
				arrayList.add(link);
			}
			enumerator = mQueue.iterator();
			while (enumerator.hasNext())
			{
				com.quadazo.apptoolkit.shared.content.RecordingDownload recordingDownload = (com.quadazo.apptoolkit.shared.content.RecordingDownload)enumerator.next();
				arrayList.add(recordingDownload.getLink());
			}
			return arrayList;
		}

		/// <summary>
		/// Counts indexed and queued links whose parent URL equals this link's URL; a link with no
		/// parent URL never counts.
		/// </summary>
		public int getDownloadedRecordingCountForSequence(com.quadazo.apptoolkit.shared.content.Link link)
		{
			int count = 0;
			java.util.Iterator enumerator = getAllLinks().iterator();
			while (enumerator.hasNext())
			{
				com.quadazo.apptoolkit.shared.content.Link link2 = (com.quadazo.apptoolkit.shared.content.Link)enumerator.next();
				if (link2.getParentCategoryUrl() != null && link2.getParentCategoryUrl().Equals(link.getUrl()))
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Registers the task under its owner so the Downloader's callbacks can find the
		/// RecordingDownload.
		/// </summary>
		internal com.quadazo.apptoolkit.shared.download.DownloadTask startDownloadTask(com.quadazo.apptoolkit.shared.content.RecordingDownload rd, string url)
		{
			com.quadazo.apptoolkit.shared.download.DownloadTask downloadTask = mDownloader.startDownloadTask(url);
			mDownloadsByTask.put(downloadTask, rd);
			return downloadTask;
		}

		/// <summary>
		/// wasCurrent is read before the removal, because afterwards index 0 holds another entry;
		/// only the end of the running head starts the next one, so a waiting entry that ends does
		/// not start a second download.
		/// </summary>
		internal void done(com.quadazo.apptoolkit.shared.content.ContentDownload download)
		{
			bool wasCurrent = mQueue.size() > 0 && object.ReferenceEquals(download, mQueue.get(0));
			mQueue.remove(download);
			savePending();
			if (download.hasFailed() || download.isCanceled())
			{
				// The download has already left the queue, so remove() skips the cancel path and
				// cleans up its authorization, audio file and index entry directly.
				remove(download.getLink());
			}
			else
			{
				// A successful download becomes an index entry and is committed at once.
				mIndex.put(download.getLink());
				mIndex.commit();
			}
			if (wasCurrent && mQueue.size() > 0)
			{
				startNext();
			}
		}

		/// <summary>
		/// A task missing from the map is matched to a queued download by comparing its source URL
		/// with the link's download URL; the match is stored and handed to the download via
		/// setTask. Returns null when nothing matches.
		/// </summary>
		private com.quadazo.apptoolkit.shared.content.RecordingDownload getDownloadByTask(com.quadazo.apptoolkit.shared.download.DownloadTask task)
		{
			if (!mDownloadsByTask.containsKey(task))
			{
				java.util.Iterator enumerator = mQueue.iterator();
				while (enumerator.hasNext())
				{
					com.quadazo.apptoolkit.shared.content.RecordingDownload recordingDownload = (com.quadazo.apptoolkit.shared.content.RecordingDownload)enumerator.next();
					if (recordingDownload.getLink().getDownloadUrl() != null && recordingDownload.getLink().getDownloadUrl().Equals(task.getSourceUrl()))
					{
						mDownloadsByTask.put(task, recordingDownload);
						recordingDownload.setTask(task);
						break;
					}
				}
			}
			return (com.quadazo.apptoolkit.shared.content.RecordingDownload)mDownloadsByTask.get(task);
		}

		private com.quadazo.apptoolkit.shared.content.RecordingDownload getCurrentDownloadInternal(com.quadazo.apptoolkit.shared.content.Link link)
		{
			java.util.Iterator enumerator = mQueue.iterator();
			while (enumerator.hasNext())
			{
				com.quadazo.apptoolkit.shared.content.RecordingDownload recordingDownload = (com.quadazo.apptoolkit.shared.content.RecordingDownload)enumerator.next();
				if (recordingDownload.getLink().getUrl().Equals(link.getUrl()))
				{
					return recordingDownload;
				}
			}
			return null;
		}

		/// <summary>
		/// A sequence download under this URL takes precedence over a queue entry with the same
		/// URL.
		/// </summary>
		public com.quadazo.apptoolkit.shared.content.ContentDownload getCurrentDownload(com.quadazo.apptoolkit.shared.content.Link link)
		{
			if (!mSequenceDownloads.containsKey(link.getUrl()))
			{
				return getCurrentDownloadInternal(link);
			}
			return (com.quadazo.apptoolkit.shared.content.ContentDownload)mSequenceDownloads.get(link.getUrl());
		}

		/// <summary>
		/// Stops listening to the download and drops its sequence map entry if it has one.
		/// </summary>
		private void stopTrackingDownload(com.quadazo.apptoolkit.shared.content.ContentDownload download)
		{
			download.removeOnStateChangeListener(this);
			string url = download.getLink().getUrl();
			if (mSequenceDownloads.containsKey(url))
			{
				mSequenceDownloads.remove(url);
			}
		}

		/// <summary>
		/// The task's map entry is removed before the cancel check, so a late failure of a canceled
		/// download is dropped without reaching onError.
		/// </summary>
		public void downloadTaskFailed(com.quadazo.apptoolkit.shared.download.DownloadTask task, java.lang.Exception error)
		{
			com.quadazo.apptoolkit.shared.content.RecordingDownload downloadByTask = getDownloadByTask(task);
			if (downloadByTask == null)
			{
				return;
			}
			mDownloadsByTask.remove(task);
			if (downloadByTask.isCanceled())
			{
				return;
			}
			downloadByTask.onError(error);
		}

		/// <summary>
		/// As in downloadTaskFailed, the map entry goes first and a canceled download ignores the
		/// result.
		/// </summary>
		public void downloadTaskCompleted(com.quadazo.apptoolkit.shared.download.DownloadTask task, com.quadazo.apptoolkit.shared.download.DownloadedFile file)
		{
			com.quadazo.apptoolkit.shared.content.RecordingDownload downloadByTask = getDownloadByTask(task);
			if (downloadByTask == null)
			{
				return;
			}
			mDownloadsByTask.remove(task);
			if (downloadByTask.isCanceled())
			{
				return;
			}
			// The file is moved to the index's audio location before finish(), so it is in place
			// when listeners hear of completion; a failed move fails the download.
			try
			{
				file.moveToFinalUrl(mIndex.getAudioFileUrl(downloadByTask.getLink()));
			}
			catch (java.io.IOException e)
			{
				downloadByTask.onError(e);
				return;
			}
			downloadByTask.finish();
		}

		/// <summary>
		/// Progress uses the running total, not the per-call bytesWritten.
		/// </summary>
		public void downloadTaskWroteData(com.quadazo.apptoolkit.shared.download.DownloadTask task, long bytesWritten, long totalBytesWritten, long totalExpectedBytes)
		{
			com.quadazo.apptoolkit.shared.content.RecordingDownload downloadByTask = getDownloadByTask(task);
			if (downloadByTask == null || downloadByTask.isCanceled())
			{
				return;
			}
			downloadByTask.onProgress(totalBytesWritten, totalExpectedBytes);
		}

		/// <summary>
		/// A resumed task reports its starting offset as progress against the expected total.
		/// </summary>
		public void downloadTaskResumed(com.quadazo.apptoolkit.shared.download.DownloadTask task, long offset, long totalExpectedBytes)
		{
			com.quadazo.apptoolkit.shared.content.RecordingDownload downloadByTask = getDownloadByTask(task);
			if (downloadByTask == null || downloadByTask.isCanceled())
			{
				return;
			}
			downloadByTask.onProgress(offset, totalExpectedBytes);
		}

		/// <summary>
		/// For a recording in a stored recording sequence, adds the sequence's category entry to
		/// the index first if missing, then queues the recording with that list; it is tracked
		/// alone, not as a sequence download.
		/// </summary>
		public com.quadazo.apptoolkit.shared.content.ContentDownload enqueue(com.quadazo.apptoolkit.shared.content.Link link)
		{
			LinkList list = null;
			string parentCategoryUrl = link.getParentCategoryUrl();
			if (parentCategoryUrl != null && mLinkListStore.has(parentCategoryUrl) && mLinkListStore.get(parentCategoryUrl).isRecordingSequence())
			{
				list = mLinkListStore.get(parentCategoryUrl);
				com.quadazo.apptoolkit.shared.content.Link link2 = new com.quadazo.apptoolkit.shared.content.Link(list.getName(), list.getUrl(), "category");
				if (!mIndex.has(link2))
				{
					mIndex.put(link2);
					mIndex.commit();
				}
			}
			com.quadazo.apptoolkit.shared.content.RecordingDownload recordingDownload = enqueueInternal(link, list);
			recordingDownload.addOnStateChangeListener(this);
			return recordingDownload;
		}

		/// <summary>
		/// True only for a recording sequence that is not tracked already and has at least one
		/// downloadable item missing from the index.
		/// </summary>
		public bool canDownloadSequence(LinkList list)
		{
			if (!list.isRecordingSequence())
			{
				return false;
			}
			if (isInQueue(list.getLink()))
			{
				return false;
			}
			java.util.Iterator enumerator = list.getItems().iterator();
			while (enumerator.hasNext())
			{
				com.quadazo.apptoolkit.shared.content.Link link = (com.quadazo.apptoolkit.shared.content.Link)enumerator.next();
				if (link.isDownloadable() && !has(link))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Sums sizes of downloadable items still to fetch; indexed or queued items add nothing.
		/// Example: items of 10, 20 and 30 bytes with the 20-byte item indexed give 40.
		/// </summary>
		public long getSequenceDownloadSize(LinkList list)
		{
			if (!list.isRecordingSequence())
			{
				return 0;
			}
			long num = 0;
			java.util.Iterator enumerator = list.getItems().iterator();
			while (enumerator.hasNext())
			{
				com.quadazo.apptoolkit.shared.content.Link link = (com.quadazo.apptoolkit.shared.content.Link)enumerator.next();
				if (link.isDownloadable() && !has(link) && !isInQueue(link))
				{
					num += link.getDownloadSize();
				}
			}
			return num;
		}

		public com.quadazo.apptoolkit.shared.content.ContentDownload enqueueSequence(LinkList list)
		{
			// The category entry is indexed and committed before the items are queued.
			com.quadazo.apptoolkit.shared.content.Link link = new com.quadazo.apptoolkit.shared.content.Link(list.getName(), list.getUrl(), "category");
			if (!mIndex.has(link))
			{
				mIndex.put(link);
				mIndex.commit();
			}
			java.util.ArrayList arrayList = new java.util.ArrayList();
			java.util.Iterator enumerator = list.getItems().iterator();
			while (enumerator.hasNext())
			{
				com.quadazo.apptoolkit.shared.content.Link link2 = (com.quadazo.apptoolkit.shared.content.Link)enumerator.next();
				if (link2.isDownloadable() && !has(link2))
				{
					// An item already queued is reused rather than queued twice, so the group may
					// contain a recording started earlier through enqueue; indexed items are left
					// out.
					arrayList.add(!isInQueue(link2) ? enqueueInternal(link2, list) : getCurrentDownloadInternal(link2));
				}
			}
			com.quadazo.apptoolkit.shared.content.RecordingSequenceDownload recordingSequenceDownload = new com.quadazo.apptoolkit.shared.content.RecordingSequenceDownload(list, link, arrayList, this);
			recordingSequenceDownload.addOnStateChangeListener(this);
			// Replaces any earlier sequence download stored under the same URL.
			mSequenceDownloads.put(list.getUrl(), recordingSequenceDownload);
			return recordingSequenceDownload;
		}

		public bool has(com.quadazo.apptoolkit.shared.content.Link link)
		{
			return mIndex.has(link);
		}

		/// <summary>
		/// Shuts down only tasks still in the task map; the queue and stores are left as they are.
		/// </summary>
		public void shutdown()
		{
			java.util.Iterator enumerator = mDownloadsByTask.keySet().iterator();
			while (enumerator.hasNext())
			{
				com.quadazo.apptoolkit.shared.download.DownloadTask downloadTask = (com.quadazo.apptoolkit.shared.download.DownloadTask)enumerator.next();
				downloadTask.shutdown();
			}
		}

		public void addListener(DownloadManager.Listener listener)
		{
			mListeners.add(listener);
		}

		public void removeListener(DownloadManager.Listener listener)
		{
			mListeners.remove(listener);
		}

		/// <summary>
		/// Canceled is checked before failed and done, so a canceled download is untracked without
		/// any listener callback. The listener list is copied before each notification, so a
		/// listener may add or remove listeners during the call.
		/// </summary>
		public void onStateChange(com.quadazo.apptoolkit.shared.content.ContentDownload download)
		{
			if (download.isCanceled())
			{
				stopTrackingDownload(download);
				return;
			}
			if (download.hasFailed())
			{
				stopTrackingDownload(download);
				java.util.ArrayList arrayList = new java.util.ArrayList(mListeners);
				java.util.Iterator enumerator = arrayList.iterator();
				while (enumerator.hasNext())
				{
					DownloadManager.Listener listener = (DownloadManager.Listener)enumerator.next();
					listener.onDownloadFailed(download);
				}
				return;
			}
			if (download.isDone())
			{
				stopTrackingDownload(download);
				java.util.ArrayList arrayList2 = new java.util.ArrayList(mListeners);
				java.util.Iterator enumerator2 = arrayList2.iterator();
				while (enumerator2.hasNext())
				{
					DownloadManager.Listener listener2 = (DownloadManager.Listener)enumerator2.next();
					listener2.onDownloadComplete(download);
				}
			}
		}

		/// <summary>
		/// With no key exchange record there is nothing to sync; the callback is scheduled with
		/// zero delay instead, so it still runs later rather than inside this call.
		/// </summary>
		public com.quadazo.apptoolkit.shared.util.Cancelable syncDownloadAuthorizations(java.lang.Runnable callback)
		{
			if (!mKeyExchangeStore.exists())
			{
				return mScheduler.callAfterDelay(0, new DownloadManager.DeferredCallback(this, callback));
			}
			// A corrupt index is first rebuilt from the server; the recovery listener then calls
			// this method again.
			if (mIndex.isCorrupt())
			{
				return recoverIndexThenSyncAuthorizations(callback);
			}
			// Authorization URLs are gathered from both indexed and queued links.
			string deviceUserKey = mKeyExchangeStore.get().getUserKeyName();
			java.util.ArrayList arrayList = new java.util.ArrayList();
			java.util.Iterator enumerator = mIndex.getAllLinks().iterator();
			while (enumerator.hasNext())
			{
				com.quadazo.apptoolkit.shared.content.Link link = (com.quadazo.apptoolkit.shared.content.Link)enumerator.next();
				if (link.getDownloadAuthorizationInstanceUrl() != null)
				{
					arrayList.add(link.getDownloadAuthorizationInstanceUrl());
				}
			}
			enumerator = mQueue.iterator();
			while (enumerator.hasNext())
			{
				com.quadazo.apptoolkit.shared.content.RecordingDownload recordingDownload = (com.quadazo.apptoolkit.shared.content.RecordingDownload)enumerator.next();
				if (recordingDownload.getLink().getDownloadAuthorizationInstanceUrl() != null)
				{
					arrayList.add(recordingDownload.getLink().getDownloadAuthorizationInstanceUrl());
				}
			}
			DownloadManager.AuthorizationSyncErrorListener onErrorResponse = new DownloadManager.AuthorizationSyncErrorListener(this, callback);
			DownloadManager.AuthorizationSyncListener onResponse = new DownloadManager.AuthorizationSyncListener(this, callback);
			DownloadAuthorizationSet downloadAuthorizationSet = new DownloadAuthorizationSet(deviceUserKey, arrayList);
			// Sends the device's user key name with all known authorization URLs;
			// AuthorizationSyncListener then updates or removes index links from the answer.
			return mApiClient.performRequest(new DownloadAuthorizationsSyncRequest("https://secure.content-library.example/content/api/download_authorizations/", downloadAuthorizationSet, onResponse, onErrorResponse));
		}

		/// <summary>
		/// Fetches the server's download index for this user key as one large page, read as a link
		/// list, and hands it to IndexRecoveryListener.
		/// </summary>
		private com.quadazo.apptoolkit.shared.util.Cancelable recoverIndexThenSyncAuthorizations(java.lang.Runnable callback)
		{
			string userKeyName = mKeyExchangeStore.get().getUserKeyName();
			string url = new java.lang.StringBuilder().append("https://secure.content-library.example/content/api/download_index/").append(userKeyName).append("/?per_page=1000000").toString();
			DownloadManager.IndexRecoveryListener onResponse = new DownloadManager.IndexRecoveryListener(this, callback);
			DownloadManager.IndexRecoveryErrorListener onErrorResponse = new DownloadManager.IndexRecoveryErrorListener(this, callback);
			com.quadazo.apptoolkit.shared.content.Link indexLink = new com.quadazo.apptoolkit.shared.content.Link("Download Index", url);
			return mApiClient.performRequest(new ContentRequest(indexLink, indexLink.getUrl(), null, null, onResponse, onErrorResponse));
		}

		public int getQueueSize()
		{
			return mQueue.size();
		}

		internal long getAudioFileSize(com.quadazo.apptoolkit.shared.content.Link link)
		{
			return mIndex.getAudioFileSize(link);
		}

		public bool isInQueue(com.quadazo.apptoolkit.shared.content.Link link)
		{
			if (getCurrentDownload(link) == null)
			{
				return false;
			}
			return true;
		}

		internal bool isDownloaderPersistent()
		{
			return mDownloader.isPersistent();
		}

		/// <summary>
		/// On logout, all content that carries a Daisy content id is removed.
		/// </summary>
		internal class LogoutListener : java.lang.Object, com.quadazo.apptoolkit.shared.webapi.ApiClient.OnLogoutListener
		{
			internal com.quadazo.apptoolkit.shared.content.DownloadManager mManager;

			internal LogoutListener(com.quadazo.apptoolkit.shared.content.DownloadManager downloadManager)
			{
				mManager = downloadManager;
			}

			public virtual void onLogout(com.quadazo.apptoolkit.shared.webapi.ApiClient apiClient)
			{
				mManager.removeAllProtected();
			}
		}

		/// <summary>
		/// Response listener for the authorization delete request; it does nothing with the result.
		/// </summary>
		internal class AuthorizationDeleteListener : java.lang.Object, com.quadazo.apptoolkit.shared.http.client.Response.Listener
		{
			internal com.quadazo.apptoolkit.shared.content.DownloadManager mManager;

			internal AuthorizationDeleteListener(com.quadazo.apptoolkit.shared.content.DownloadManager downloadManager)
			{
				mManager = downloadManager;
			}

			public virtual void onResponse(java.lang.Void response)
			{
			}

			/// <summary>
			/// Untyped entry point that casts the response and forwards it to the typed overload.
			/// </summary>
			public virtual void onResponse(object @object)
			{
				onResponse((java.lang.Void)@object);
			}
		}

		internal class AuthorizationDeleteErrorListener : java.lang.Object, com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener
		{
			internal com.quadazo.apptoolkit.shared.content.DownloadManager mManager;

			internal AuthorizationDeleteErrorListener(com.quadazo.apptoolkit.shared.content.DownloadManager downloadManager)
			{
				mManager = downloadManager;
			}

			public virtual void onErrorResponse(com.quadazo.apptoolkit.shared.http.client.HttpClientError httpClientError)
			{
			}
		}

		/// <summary>
		/// Re-adds each server-listed link whose audio file still exists locally, commits, then
		/// calls syncDownloadAuthorizations again with the same callback.
		/// </summary>
		internal class IndexRecoveryListener : java.lang.Object, com.quadazo.apptoolkit.shared.http.client.Response.Listener
		{
			internal java.lang.Runnable mCallback;

			internal com.quadazo.apptoolkit.shared.content.DownloadManager mManager;

			internal IndexRecoveryListener(com.quadazo.apptoolkit.shared.content.DownloadManager downloadManager, java.lang.Runnable runnable)
			{
				mManager = downloadManager;
				mCallback = runnable;
			}

			public virtual void onResponse(object @object)
			{
				com.quadazo.apptoolkit.shared.content.LinkList linkList = (com.quadazo.apptoolkit.shared.content.LinkList)@object;
				java.util.Iterator enumerator = linkList.getItems().iterator();
				while (enumerator.hasNext())
				{
					com.quadazo.apptoolkit.shared.content.Link link = (com.quadazo.apptoolkit.shared.content.Link)enumerator.next();
					if (mManager.mIndex.audioFileExists(link))
					{
						mManager.mIndex.put(link);
					}
				}
				mManager.mIndex.commit();
				mManager.syncDownloadAuthorizations(mCallback);
			}
		}

		/// <summary>
		/// When recovery fails, the sync is skipped and only the callback runs.
		/// </summary>
		internal class IndexRecoveryErrorListener : java.lang.Object, com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener
		{
			internal java.lang.Runnable mCallback;

			internal com.quadazo.apptoolkit.shared.content.DownloadManager mManager;

			internal IndexRecoveryErrorListener(com.quadazo.apptoolkit.shared.content.DownloadManager downloadManager, java.lang.Runnable runnable)
			{
				mManager = downloadManager;
				mCallback = runnable;
			}

			public virtual void onErrorResponse(com.quadazo.apptoolkit.shared.http.client.HttpClientError httpClientError)
			{
				if (mCallback != null)
				{
					mCallback.run();
				}
			}
		}

		/// <summary>
		/// Runs the callback when the scheduler fires; a null callback does nothing.
		/// </summary>
		internal class DeferredCallback : java.lang.Object, java.lang.Runnable
		{
			internal java.lang.Runnable mCallback;

			internal com.quadazo.apptoolkit.shared.content.DownloadManager mManager;

			internal DeferredCallback(com.quadazo.apptoolkit.shared.content.DownloadManager downloadManager, java.lang.Runnable runnable)
			{
				mManager = downloadManager;
				mCallback = runnable;
			}

			public virtual void run()
			{
				if (mCallback != null)
				{
					mCallback.run();
				}
			}
		}

		/// <summary>
		/// Only a status from 400 to 499 removes all protected content; for example 403 does, while
		/// 503 or an error without a network response does not. The callback runs in every case.
		/// </summary>
		internal class AuthorizationSyncErrorListener : java.lang.Object, com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener
		{
			internal java.lang.Runnable mCallback;

			internal com.quadazo.apptoolkit.shared.content.DownloadManager mManager;

			internal AuthorizationSyncErrorListener(com.quadazo.apptoolkit.shared.content.DownloadManager downloadManager, java.lang.Runnable runnable)
			{
				mManager = downloadManager;
				mCallback = runnable;
			}

			public virtual void onErrorResponse(com.quadazo.apptoolkit.shared.http.client.HttpClientError httpClientError)
			{
				if (httpClientError != null && httpClientError.networkResponse != null && httpClientError.networkResponse.statusCode >= 400 && httpClientError.networkResponse.statusCode < 500)
				{
					mManager.removeAllProtected();
				}
				if (mCallback != null)
				{
					mCallback.run();
				}
			}
		}

		/// <summary>
		/// Indexed links with an authorization URL absent from the answer are removed; the others
		/// are put back with the returned authorization. Both lists are built first, so the index
		/// is not changed while its links are being read, and one commit covers all changes.
		/// </summary>
		internal class AuthorizationSyncListener : java.lang.Object, com.quadazo.apptoolkit.shared.http.client.Response.Listener
		{
			internal java.lang.Runnable mCallback;

			internal com.quadazo.apptoolkit.shared.content.DownloadManager mManager;

			internal AuthorizationSyncListener(com.quadazo.apptoolkit.shared.content.DownloadManager downloadManager, java.lang.Runnable runnable)
			{
				mManager = downloadManager;
				mCallback = runnable;
			}

			public virtual void onResponse(DownloadAuthorizationList downloadAuthorizationList)
			{
				java.util.ArrayList linksToRemove = new java.util.ArrayList();
				java.util.ArrayList updatedLinks = new java.util.ArrayList();
				java.util.Iterator enumerator = mManager.mIndex.getAllLinks().iterator();
				while (enumerator.hasNext())
				{
					com.quadazo.apptoolkit.shared.content.Link link = (com.quadazo.apptoolkit.shared.content.Link)enumerator.next();
					if (link.getDownloadAuthorizationInstanceUrl() != null)
					{
						DownloadAuthorization downloadAuthorization = downloadAuthorizationList.get(link.getDownloadAuthorizationInstanceUrl());
						if (downloadAuthorization == null)
						{
							linksToRemove.add(link);
						}
						else
						{
							updatedLinks.add(link.withDownloadAuthorization(downloadAuthorization));
						}
					}
				}
				enumerator = linksToRemove.iterator();
				while (enumerator.hasNext())
				{
					com.quadazo.apptoolkit.shared.content.Link link2 = (com.quadazo.apptoolkit.shared.content.Link)enumerator.next();
					mManager.removeNoCommit(link2);
				}
				enumerator = updatedLinks.iterator();
				while (enumerator.hasNext())
				{
					com.quadazo.apptoolkit.shared.content.Link link3 = (com.quadazo.apptoolkit.shared.content.Link)enumerator.next();
					mManager.mIndex.put(link3);
				}
				mManager.mIndex.commit();
				if (mCallback != null)
				{
					mCallback.run();
				}
			}

			public virtual void onResponse(object @object)
			{
				onResponse((DownloadAuthorizationList)@object);
			}
		}
	}
}
