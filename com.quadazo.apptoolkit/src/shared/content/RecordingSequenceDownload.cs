/*
 * Tracks a group of recording downloads as one download and reports their combined state. The
 * constructor subscribes this object to each child download, so child state changes arrive in
 * onStateChange(ContentDownload). That method records the first failure, cancels the siblings
 * still running and then notifies this object's own listeners. Status queries (isActive, isDone,
 * hasFailed, getError, getProgress) are worked out from the children on each call, and mCanceled
 * and the cached mError are the only state of the sequence's own. Cancelling also removes the
 * sequence's links from the DownloadManager, and getPlaylist and getProgress read that manager to
 * see which links are already stored.
 */
using System.Runtime.CompilerServices;
using System.Security;
using ikvm.@internal;
using IKVM.Attributes;
using IKVM.Runtime;
using java.lang;
using java.util;
namespace com.quadazo.apptoolkit.shared.content
{
    [ImplementsAttribute(new string[] { "com.quadazo.apptoolkit.shared.content.ContentDownload$OnStateChangeListener" })]
    internal sealed class RecordingSequenceDownload : ContentDownload, ContentDownload.OnStateChangeListener
    {
        // Set once by cancel and never cleared; isActive, isDone and isCanceled return early on
        // it.
        private bool mCanceled;
        [Modifiers(Modifiers.Private | Modifiers.Final)]
        private DownloadManager mDownloadManager;
        [Modifiers(Modifiers.Private | Modifiers.Final)]
        [Signature("Ljava/util/ArrayList<Lcom/quadazo/apptoolkit/shared/content/RecordingDownload;>;")]
        private ArrayList mDownloads;
        // Error of a failed child, cached; once it is set, getError returns it without scanning
        // the children again.
        private Exception mError;
        [Modifiers(Modifiers.Private | Modifiers.Final)]
        private Link mLink;
        [Modifiers(Modifiers.Private | Modifiers.Final)]
        private LinkList mLinkList;
        [Modifiers(Modifiers.Private | Modifiers.Final)]
        [Signature("Ljava/util/ArrayList<Lcom/quadazo/apptoolkit/shared/content/ContentDownload$OnStateChangeListener;>;")]
        private ArrayList mOnStateChangeListeners;
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Signature("(Lcom/quadazo/apptoolkit/shared/content/LinkList;Lcom/quadazo/apptoolkit/shared/content/Link;Ljava/util/ArrayList<Lcom/quadazo/apptoolkit/shared/content/RecordingDownload;>;Lcom/quadazo/apptoolkit/shared/content/DownloadManager;)V")]
        [LineNumberTable(new byte[] { 159, 157, 232, 56, 167, 167, 171, 103, 103, 103, 123, 103, 98, 104 })]
        internal RecordingSequenceDownload(LinkList linkList, Link link, ArrayList downloads, DownloadManager downloadManager) {
            mCanceled = false;
            mError = null;
            mOnStateChangeListeners = new ArrayList();
            mLinkList = linkList;
            mLink = link;
            mDownloads = downloads;
            // Every child given here is subscribed, so its state changes reach
            // onStateChange(ContentDownload).
            Iterator iterator = downloads.iterator();
            while (iterator.hasNext())
                ((RecordingDownload)iterator.next()).addOnStateChangeListener(this);
            mDownloadManager = downloadManager;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [LineNumberTable(new byte[] { 159, 169, 109 })]
        public override void addOnStateChangeListener(ContentDownload.OnStateChangeListener onStateChangeListener) {
            mOnStateChangeListeners.add(onStateChangeListener);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [LineNumberTable(new byte[] { 159, 178, 113, 123, 103, 98 })]
        private void onStateChange() {
            // Iterates a copy so a listener may add or remove listeners during its callback
            // without disturbing this loop.
            ArrayList arrayList = new ArrayList(mOnStateChangeListeners);
            Iterator iterator = arrayList.iterator();
            while (iterator.hasNext())
                ((ContentDownload.OnStateChangeListener)iterator.next()).onStateChange(this);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [LineNumberTable(129)]
        public override bool hasFailed() {
            // Goes through getError, so asking whether the sequence failed can itself record the
            // error and cancel the children still running.
            return !object.ReferenceEquals(null, this.getError());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [LineNumberTable(new byte[] { 62, 107, 127, 4, 107, 108, 127, 1, 124, 134, 130, 133 })]
        public override Exception getError() {
            if (!object.ReferenceEquals(null, this.mError))
                return this.mError;
            // The scan does not stop at the first failed child, so with several failures the last
            // one in list order supplies the cached error.
            Iterator iterator = this.mDownloads.iterator();
            while (iterator.hasNext()) {
                RecordingDownload recordingDownload = (RecordingDownload)iterator.next();
                if (recordingDownload.hasFailed()) {
                    this.mError = recordingDownload.getError();
                    Iterator iterator2 = this.mDownloads.iterator();
                    while (iterator2.hasNext()) {
                        RecordingDownload obj = (RecordingDownload)iterator2.next();
                        // Only children still running are cancelled; the failing child itself and
                        // finished, failed or already cancelled ones are left alone.
                        if (!object.ReferenceEquals(obj, recordingDownload) && !obj.isCanceled() && (!obj.isDone() && !obj.hasFailed()))
                            obj.cancel();
                    }
                }
            }
            return this.mError;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [LineNumberTable(new byte[] { 159, 174, 109 })]
        public override void removeOnStateChangeListener(ContentDownload.OnStateChangeListener onStateChangeListener) {
            mOnStateChangeListeners.remove(onStateChangeListener);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [LineNumberTable(new byte[] { 159, 186, 107, 104, 140, 127, 1, 124, 134, 130, 104 })]
        public void onStateChange(ContentDownload contentDownload) {
            if (contentDownload.hasFailed()) {
                // Keeps an error already recorded; a later failing child does not overwrite it.
                if (object.ReferenceEquals(null, this.mError))
                    this.mError = contentDownload.getError();
                Iterator iterator = this.mDownloads.iterator();
                while (iterator.hasNext()) {
                    RecordingDownload obj = (RecordingDownload)iterator.next();
                    if (!object.ReferenceEquals(obj, contentDownload) && !obj.isCanceled() && (!obj.isDone() && !obj.hasFailed()))
                        obj.cancel();
                }
            }
            // Listeners are notified for every child change, failed or not, and only after sibling
            // cancellation, so they see the settled state.
            this.onStateChange();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [LineNumberTable(new byte[] { 9, 104, 129, 103, 127, 1, 120, 134, 98, 127, 6, 110, 140, 98, 115 })]
        public override void cancel() {
            // Repeated calls return here, so children and manager entries are cleaned up only
            // once.
            if (this.mCanceled)
                return;
            this.mCanceled = true;
            Iterator iterator = this.mDownloads.iterator();
            while (iterator.hasNext()) {
                RecordingDownload obj = (RecordingDownload)iterator.next();
                if (!obj.isCanceled() && !obj.isDone() && !obj.hasFailed())
                    obj.cancel();
            }
            iterator = this.mLinkList.getItems().iterator();
            while (iterator.hasNext()) {
                Link link = (Link)iterator.next();
                // Each item link is removed only if the manager has it, while mLink below is
                // removed without that check.
                if (this.mDownloadManager.has(link))
                    this.mDownloadManager.remove(link);
            }
            this.mDownloadManager.remove(this.mLink);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [LineNumberTable(new byte[] { 28, 104, 130, 127, 1, 104, 130, 98 })]
        public override bool isActive() {
            if (this.mCanceled)
                return false;
            Iterator iterator = this.mDownloads.iterator();
            while (iterator.hasNext()) {
                // One active child is enough; an empty list gives false.
                if (((RecordingDownload)iterator.next()).isActive())
                    return true;
            }
            return false;
        }

        public override bool isCanceled()
        {
            return this.mCanceled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [LineNumberTable(new byte[] { 46, 104, 130, 104, 130, 127, 1, 104, 130, 98 })]
        public override bool isDone() {
            // A canceled or failed sequence counts as done even while children are still
            // finishing; with no children the loop is skipped and the result is true.
            if (this.mCanceled || this.hasFailed())
                return true;
            Iterator iterator = this.mDownloads.iterator();
            while (iterator.hasNext()) {
                if (!((RecordingDownload)iterator.next()).isDone())
                    return false;
            }
            return true;
        }

        public override Link getLink()
        {
            return this.mLink;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [LineNumberTable(new byte[] { 89, 102, 127, 6, 110, 136, 98 })]
        public override Playlist getPlaylist() {
            ArrayList arrayList = new ArrayList();
            Iterator iterator = this.mLinkList.getItems().iterator();
            while (iterator.hasNext()) {
                Link link = (Link)iterator.next();
                // The playlist keeps list order but holds only the links the manager already has.
                if (this.mDownloadManager.has(link))
                    arrayList.add(link);
            }
            return new Playlist(this.mLinkList.withItems(arrayList), true, -1);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [LineNumberTable(new byte[] { 100, 99, 99, 102, 127, 2, 114, 130, 106, 106, 115, 98, 127, 10, 111, 130, 105, 130, 111, 130, 111, 101, 101, 101, 101, 134 })]
        public override double getProgress() {
            long bytesWritten = 0L;
            long bytesExpected = 0L;
            HashSet countedUrls = new HashSet();
            Iterator iterator = this.mDownloads.iterator();
            // First pass: live children add their own byte counts and mark their URLs as counted;
            // canceled or failed children add nothing.
            while (iterator.hasNext()) {
                RecordingDownload recordingDownload = (RecordingDownload)iterator.next();
                if (!recordingDownload.isCanceled() && !recordingDownload.hasFailed()) {
                    bytesWritten += recordingDownload.getTotalBytesWritten();
                    bytesExpected += recordingDownload.getTotalBytesExpected();
                    countedUrls.add(recordingDownload.getLink().getUrl());
                }
            }
            // Second pass: other downloadable links the manager already stores count as complete
            // and add their file size to both totals. Example: one child at 50 of 100 bytes plus
            // one stored 300-byte link gives 350/400 = 0.875.
            iterator = this.mLinkList.getItems().iterator();
            while (iterator.hasNext()) {
                Link link = (Link)iterator.next();
                if (!countedUrls.contains(link.getUrl()) && link.isDownloadable() && this.mDownloadManager.has(link)) {
                    long fileSize = this.mDownloadManager.getAudioFileSize(link);
                    bytesWritten += fileSize;
                    bytesExpected += fileSize;
                }
            }
            // Zero expected bytes, as when nothing is counted, yields 0 instead of a division by
            // zero.
            return bytesExpected <= 0L ? 0.0 : (double)bytesWritten / (double)bytesExpected;
        }
    }
}
