/*
 * A media player that passes control calls (data source, start, stop, pause, reset, release) to
 * native methods and relays native events back to listener callbacks. The constructor hands native
 * code a weak reference to the player. postEventFromNative resolves that reference and queues an
 * EventTask on the main-thread executor. The task calls handleEventOnMainThread, which dispatches
 * to whichever listener is set at that moment. The static constructor loads the library and
 * registers an HTTP data source factory before the first instance is built.
 */
namespace com.quadazo.apptoolkit.javaish.media
{
	public sealed partial class ZenrolioPlayMediaPlayer : java.lang.Object, com.quadazo.apptoolkit.shared.media.MediaPlayer
	{
		static ZenrolioPlayMediaPlayer()
		{
			// The library is loaded first so the calls after it run against it.
			global::java.lang.System.loadLibrary("seroplay_jni");
			nativeInit();
			registerHttpDataSourceFactory(new com.quadazo.apptoolkit.javaish.media.ZenrolioPlayHttpURLConnectionDataSource.Factory());
		}

		/// <summary>
		/// handleEventOnMainThread treats zero here as no native context and drops the event.
		/// </summary>
		private long mNativeContext;
		/// <summary>
		/// Set only in the constructor; every event from postEventFromNative is queued here, so
		/// listeners run on whatever thread this executor uses.
		/// </summary>
		private java.util.concurrent.Executor mMainThreadExecutor;

		/// <summary>
		/// Runs later than the native event, from EventTask.run. Listeners are read at run time, so
		/// a listener changed or cleared in between is the one that gets (or misses) the event.
		/// </summary>
		private void handleEventOnMainThread(int what, int arg1, int arg2, object obj)
		{
			var mp = this;
			if (mp.mNativeContext == 0L)
			{
				return;
			}
			switch (what)
			{
			case MEDIA_PREPARED: 
				if (mp.mOnPreparedListener != null)
				{
					mp.mOnPreparedListener.onPrepared(mp);
				}
				break;
			case MEDIA_PLAYBACK_COMPLETE: 
				if (mp.mOnCompletionListener != null)
				{
					mp.mOnCompletionListener.onCompletion(mp);
				}
				break;
			// Only arg1 is forwarded; arg2 is ignored for this event.
			case MEDIA_BUFFERING_UPDATE: 
				if (mp.mOnBufferingUpdateListener != null)
				{
					mp.mOnBufferingUpdateListener.onBufferingUpdate(mp, arg1);
				}
				break;
			case MEDIA_SEEK_COMPLETE: 
				if (mp.mOnSeekCompleteListener != null)
				{
					mp.mOnSeekCompleteListener.onSeekComplete(mp);
				}
				break;
			// arg1 and arg2 become the width and height parameters of onVideoSizeChanged.
			case MEDIA_SET_VIDEO_SIZE: 
				if (mp.mOnVideoSizeChangedListener != null)
				{
					mp.mOnVideoSizeChangedListener.onVideoSizeChanged(mp, arg1, arg2);
				}
				break;
			// An error also ends playback for the caller unless the error listener returns true.
			// If there is no error listener, or it returns false, the completion listener is
			// called as well.
			case MEDIA_ERROR: 
				bool handled = false;
				if (mp.mOnErrorListener != null)
				{
					handled = mp.mOnErrorListener.onError(mp, arg1, arg2);
				}
				if (mp.mOnCompletionListener != null && !handled)
				{
					mp.mOnCompletionListener.onCompletion(mp);
				}
				break;
			// The boolean that onInfo returns is ignored here.
			case MEDIA_INFO: 
				if (mp.mOnInfoListener != null)
				{
					mp.mOnInfoListener.onInfo(mp, arg1, arg2);
				}
				break;
			// MEDIA_NOP, MEDIA_TIMED_TEXT and any unknown code are dropped; obj is not used by any
			// case.
			default: 
				return;
			}
		}

		public const bool METADATA_UPDATE_ONLY = true;
		public const bool METADATA_ALL = false;
		public const bool APPLY_METADATA_FILTER = true;
		public const bool BYPASS_METADATA_FILTER = false;
		private const int INVOKE_ID_GET_TRACK_INFO = 1;
		private const int INVOKE_ID_ADD_EXTERNAL_SOURCE = 2;
		private const int INVOKE_ID_ADD_EXTERNAL_SOURCE_FD = 3;
		private const int INVOKE_ID_SELECT_TRACK = 4;
		private const int INVOKE_ID_DESELECT_TRACK = 5;
		private const int INVOKE_ID_SET_VIDEO_SCALE_MODE = 6;
		public const int VIDEO_SCALING_MODE_SCALE_TO_FIT = 1;
		public const int VIDEO_SCALING_MODE_SCALE_TO_FIT_WITH_CROPPING = 2;
		/// <summary>
		/// Event codes compared against the what value that native code passes to
		/// postEventFromNative.
		/// </summary>
		private const int MEDIA_NOP = 0;
		private const int MEDIA_PREPARED = 1;
		private const int MEDIA_PLAYBACK_COMPLETE = 2;
		private const int MEDIA_BUFFERING_UPDATE = 3;
		private const int MEDIA_SEEK_COMPLETE = 4;
		private const int MEDIA_SET_VIDEO_SIZE = 5;
		private const int MEDIA_TIMED_TEXT = 99;
		private const int MEDIA_ERROR = 100;
		private const int MEDIA_INFO = 200;
		private com.quadazo.apptoolkit.shared.media.MediaPlayer.OnPreparedListener mOnPreparedListener;
		private com.quadazo.apptoolkit.shared.media.MediaPlayer.OnCompletionListener mOnCompletionListener;
		private com.quadazo.apptoolkit.shared.media.MediaPlayer.OnBufferingUpdateListener mOnBufferingUpdateListener;
		private com.quadazo.apptoolkit.shared.media.MediaPlayer.OnSeekCompleteListener mOnSeekCompleteListener;
		private com.quadazo.apptoolkit.javaish.media.ZenrolioPlayMediaPlayer.OnVideoSizeChangedListener mOnVideoSizeChangedListener;
		/// <summary>
		/// handleEventOnMainThread does not check these codes; it passes arg1 and arg2 to onError
		/// unchanged.
		/// </summary>
		public const int MEDIA_ERROR_UNKNOWN = 1;
		public const int MEDIA_ERROR_SERVER_DIED = 100;
		public const int MEDIA_ERROR_NOT_VALID_FOR_PROGRESSIVE_PLAYBACK = 200;
		private com.quadazo.apptoolkit.shared.media.MediaPlayer.OnErrorListener mOnErrorListener;
		public const int MEDIA_INFO_UNKNOWN = 1;
		public const int MEDIA_INFO_STARTED_AS_NEXT = 2;
		public const int MEDIA_INFO_VIDEO_TRACK_LAGGING = 700;
		public const int MEDIA_INFO_BUFFERING_START = 701;
		public const int MEDIA_INFO_BUFFERING_END = 702;
		public const int MEDIA_INFO_BAD_INTERLEAVING = 800;
		public const int MEDIA_INFO_NOT_SEEKABLE = 801;
		public const int MEDIA_INFO_METADATA_UPDATE = 802;
		public const int MEDIA_INFO_TIMED_TEXT_ERROR = 900;
		private com.quadazo.apptoolkit.javaish.media.ZenrolioPlayMediaPlayer.OnInfoListener mOnInfoListener;

		public ZenrolioPlayMediaPlayer(java.util.concurrent.Executor mainThreadExecutor)
		{
			mMainThreadExecutor = mainThreadExecutor;
			// The weak reference lets the player be collected even while native code holds it.
			// GC.KeepAlive keeps this reachable until nativeSetup has returned, so finalize cannot
			// run during setup.
			nativeSetup(new java.lang.@ref.WeakReference(this));
			global::System.GC.KeepAlive(this);
		}

		/// <summary>
		/// keys and values are parallel arrays of equal length, or both null.
		/// </summary>
		private void setDataSource(string path, string[] keys, string[] values)
		{
			nativeSetDataSource(path, keys, values);
		}

		public void setDataSource(string path)
		{
			setDataSource(path, null, null);
		}

		/// <summary>
		/// Each map entry lands at the same index in both arrays, in iteration order. For example,
		/// {"A":"1","B":"2"} gives keys ["A","B"] and values ["1","2"]. Null headers behave like
		/// setDataSource(path).
		/// </summary>
		public void setDataSource(string path, global::java.util.Map headers)
		{
			string[] keys = null;
			string[] values = null;
			if (headers != null)
			{
				keys = new string[headers.size()];
				values = new string[headers.size()];
				int i = 0;
				global::java.util.Iterator i_iterator = headers.entrySet().iterator();
				while (i_iterator.hasNext())
				{
					global::java.util.Map.Entry entry = (global::java.util.Map.Entry)i_iterator.next();
					keys[i] = (string)entry.getKey();
					values[i] = (string)entry.getValue();
					i++;
				}
			}
			setDataSource(path, keys, values);
		}

		public void start()
		{
			nativeStart();
		}

		public void stop()
		{
			nativeStop();
		}

		public void pause()
		{
			nativePause();
		}

		/// <summary>
		/// Listeners are cleared before the native release, so event tasks that are already queued
		/// find null listeners and do nothing.
		/// </summary>
		public void release()
		{
			mOnPreparedListener = null;
			mOnBufferingUpdateListener = null;
			mOnCompletionListener = null;
			mOnSeekCompleteListener = null;
			mOnErrorListener = null;
			mOnInfoListener = null;
			mOnVideoSizeChangedListener = null;
			nativeRelease();
		}

		public void reset()
		{
			nativeReset();
		}

		public void setVolume(float volume)
		{
			// The single value is passed as both arguments of the two-argument overload.
			setVolume(volume, volume);
		}

		private static void postEventFromNative(object mediaplayer_ref, int what, int arg1, int arg2, object obj)
		{
			// If the weak reference has been cleared, the player is gone and the event is dropped.
			com.quadazo.apptoolkit.javaish.media.ZenrolioPlayMediaPlayer mp = (global::com.quadazo.apptoolkit.javaish.media.ZenrolioPlayMediaPlayer)((global::java.lang.@ref.Reference)mediaplayer_ref).get();
			if (mp == null)
			{
				return;
			}
			// start is called at once on the calling thread, not on the executor. The info event
			// is still queued afterwards, so the info listener sees it too.
			if (what == MEDIA_INFO && arg1 == MEDIA_INFO_STARTED_AS_NEXT)
			{
				mp.start();
			}
			mp.mMainThreadExecutor.execute(new com.quadazo.apptoolkit.javaish.media.ZenrolioPlayMediaPlayer.EventTask(mp, what, arg1, arg2, obj));
		}

		protected override void finalize()
		{
			// Runs when the player is collected and hands native cleanup to nativeFinalize.
			nativeFinalize();
		}

		/// <summary>
		/// Each setter replaces the earlier listener. Passing null turns that callback off, since
		/// dispatch skips null listeners.
		/// </summary>
		public void setOnPreparedListener(com.quadazo.apptoolkit.shared.media.MediaPlayer.OnPreparedListener listener)
		{
			mOnPreparedListener = listener;
		}

		public void setOnCompletionListener(com.quadazo.apptoolkit.shared.media.MediaPlayer.OnCompletionListener listener)
		{
			mOnCompletionListener = listener;
		}

		public void setOnBufferingUpdateListener(com.quadazo.apptoolkit.shared.media.MediaPlayer.OnBufferingUpdateListener listener)
		{
			mOnBufferingUpdateListener = listener;
		}

		public void setOnSeekCompleteListener(com.quadazo.apptoolkit.shared.media.MediaPlayer.OnSeekCompleteListener listener)
		{
			mOnSeekCompleteListener = listener;
		}

		public void setOnVideoSizeChangedListener(com.quadazo.apptoolkit.javaish.media.ZenrolioPlayMediaPlayer.OnVideoSizeChangedListener listener)
		{
			mOnVideoSizeChangedListener = listener;
		}

		public void setOnErrorListener(com.quadazo.apptoolkit.shared.media.MediaPlayer.OnErrorListener listener)
		{
			mOnErrorListener = listener;
		}

		public void setOnInfoListener(com.quadazo.apptoolkit.javaish.media.ZenrolioPlayMediaPlayer.OnInfoListener listener)
		{
			mOnInfoListener = listener;
		}

		public interface OnInfoListener
		{
			bool onInfo(com.quadazo.apptoolkit.shared.media.MediaPlayer mp, int what, int extra);
		}

		public interface OnVideoSizeChangedListener
		{
			void onVideoSizeChanged(com.quadazo.apptoolkit.shared.media.MediaPlayer mp, int width, int height);
		}

		/// <summary>
		/// Copies one event's values so the executor can dispatch them later. It holds a strong
		/// reference to the player until it runs.
		/// </summary>
		internal sealed class EventTask : java.lang.Object, global::java.lang.Runnable
		{
			internal readonly com.quadazo.apptoolkit.javaish.media.ZenrolioPlayMediaPlayer mediaPlayer;
			internal readonly int what;
			internal readonly int arg1;
			internal readonly int arg2;
			internal readonly object obj;

			internal EventTask(com.quadazo.apptoolkit.javaish.media.ZenrolioPlayMediaPlayer mediaPlayer, int what, int arg1, int arg2, object obj)
			{
				this.mediaPlayer = mediaPlayer;
				this.what = what;
				this.arg1 = arg1;
				this.arg2 = arg2;
				this.obj = obj;
			}

			public void run()
			{
				mediaPlayer.handleEventOnMainThread(what, arg1, arg2, obj);
			}
		}
	}
}
