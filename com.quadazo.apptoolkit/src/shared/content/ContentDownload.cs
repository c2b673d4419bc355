/*
 * Abstract handle to one download of a Link or Playlist. Callers poll its state, progress and
 * error, can cancel it, or register listeners that are told when its state changes.
 */
using System;
namespace com.quadazo.apptoolkit.shared.content
{
	public abstract class ContentDownload : java.lang.Object
	{
		public abstract void addOnStateChangeListener(ContentDownload.OnStateChangeListener listener);
		public abstract void removeOnStateChangeListener(ContentDownload.OnStateChangeListener listener);
		public abstract void cancel();
		public abstract bool isActive();
		public abstract bool isCanceled();
		public abstract bool isDone();
		public abstract bool hasFailed();
		public abstract java.lang.Exception getError();
		public abstract Link getLink();
		public abstract Playlist getPlaylist();
		public abstract double getProgress();
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ContentDownload()
		{
		}

		public interface OnStateChangeListener
		{
			/// <summary>
			/// Passes the download itself, so one listener can watch several downloads.
			/// </summary>
			void onStateChange(ContentDownload download);
		}
	}
}
