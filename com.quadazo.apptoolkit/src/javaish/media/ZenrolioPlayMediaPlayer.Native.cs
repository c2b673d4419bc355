/*
 * Binds the media player's native operations to the native player library. nativeSetup creates the
 * library's Player and holds it in a GCHandle whose pointer is stored in mNativeContext. Every
 * other instance call gets the Player back from that handle through native(). nativeRelease frees
 * the handle, and registerHttpDataSourceFactory wraps each source from the factory in an adapter
 * the library can call.
 */
namespace com.quadazo.apptoolkit.javaish.media
{
	/// <summary>
	/// The native half: each native method hands on to the seroplay_jni library, whose player
	/// object lives behind mNativeContext until release.
	/// </summary>
	public sealed partial class ZenrolioPlayMediaPlayer
	{
		private static void nativeInit()
		{
			// The library calls postEventFromNative for every player event.
			global::seroplay.Player.init(postEventFromNative);
		}

		private static void registerHttpDataSourceFactory(ZenrolioPlayHttpDataSourceFactory factory)
		{
			// Each connection the library asks for gets a fresh source from the factory, wrapped
			// in an adapter.
			global::seroplay.Player.registerHttpDataSourceFactory((uri, flags) => new DataSourceAdapter(factory.newHttpDataSource(uri, flags)));
		}

		public static void addUserKeyEncryptedDER(string name, string deviceKeyName, byte[] encryptedDer)
		{
			global::seroplay.Player.addUserKeyEncryptedDER(name, deviceKeyName, encryptedDer);
		}

		public static void addContentKeyEncrypted(string name, string userKeyName, byte[] encrypted)
		{
			global::seroplay.Player.addContentKeyEncrypted(name, userKeyName, encrypted);
		}

		private global::seroplay.Player native()
		{
			// Turns the stored pointer back into its GCHandle and returns the Player it holds.
			return (global::seroplay.Player)global::System.Runtime.InteropServices.GCHandle.FromIntPtr(new global::System.IntPtr(mNativeContext)).Target;
		}

		private void nativeSetup(object weakThis)
		{
			// The GCHandle keeps the Player alive while only its pointer is stored, as a long;
			// weakThis is passed on to the Player.
			mNativeContext = global::System.Runtime.InteropServices.GCHandle.ToIntPtr(global::System.Runtime.InteropServices.GCHandle.Alloc(new global::seroplay.Player(weakThis))).ToInt64();
		}

		private void nativeSetDataSource(string path, string[] keys, string[] values)
		{
			native().setDataSource(path, keys, values);
		}

		public void prepareAsync()
		{
			native().prepareAsync();
		}

		private void nativeStart()
		{
			native().start();
		}

		private void nativeStop()
		{
			native().stop();
		}

		private void nativePause()
		{
			native().pause();
		}

		public void seekTo(int msec)
		{
			native().seekTo(msec);
		}

		public int getCurrentPosition()
		{
			return native().getCurrentPosition();
		}

		public int getDuration()
		{
			return native().getDuration();
		}

		public bool isPlaying()
		{
			return native().isPlaying();
		}

		public void setVolume(float left, float right)
		{
			native().setVolume(left, right);
		}

		private void nativeReset()
		{
			native().reset();
		}

		/// <summary>
		/// Clears mNativeContext first, so events still queued are dropped.
		/// </summary>
		private void nativeRelease()
		{
			// A second release, such as finalization after an explicit release, returns here.
			if (mNativeContext == 0L)
			{
				return;
			}
			var handle = global::System.Runtime.InteropServices.GCHandle.FromIntPtr(new global::System.IntPtr(mNativeContext));
			mNativeContext = 0L;
			((global::seroplay.Player)handle.Target).release();
			// Freeing the handle lets the Player be collected.
			handle.Free();
		}

		private void nativeFinalize()
		{
			nativeRelease();
		}

		/// <summary>
		/// Passes the library's calls on to the source unchanged, status codes included.
		/// </summary>
		private sealed class DataSourceAdapter : global::seroplay.HttpDataSource
		{
			private readonly ZenrolioPlayHttpDataSource mSource;

			internal DataSourceAdapter(ZenrolioPlayHttpDataSource source)
			{
				mSource = source;
			}

			public int connect(string uri, string[] headerNames, string[] headerValues, long offset)
			{
				return mSource.connect(uri, headerNames, headerValues, offset);
			}

			public void disconnect()
			{
				mSource.disconnect();
			}

			public long readAt(long offset, byte[] buffer, long size)
			{
				return mSource.readAt(offset, buffer, size);
			}

			public long getSize()
			{
				return mSource.getSize();
			}
		}
	}
}
