// Stand-in for the native media player library seroplay_jni: opens the media, keeps the DRM keys and reports events on a clock; decodes and sounds nothing.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace seroplay
{
	// The calls the library makes on a data source that the host registered.
	public interface HttpDataSource
	{
		int connect(string uri, string[] headerNames, string[] headerValues, long offset);
		void disconnect();
		long readAt(long offset, byte[] buffer, long size);
		long getSize();
	}

	public delegate HttpDataSource HttpDataSourceFactory(string uri, int flags);

	public delegate void EventPoster(object weakThis, int what, int arg1, int arg2, object obj);

	public sealed class Player
	{
		// The media is taken to run at 128 kbit/s.
		const int BytesPerMs = 16;
		const int ErrorIo = -1004, ErrorNoKey = -2000;

		static EventPoster poster;
		static HttpDataSourceFactory factory;
		static readonly Dictionary<string, string> userKeys = new Dictionary<string, string>();
		static readonly Dictionary<string, string> contentKeys = new Dictionary<string, string>();

		readonly object weakThis;
		string path;
		string[] headerNames, headerValues;
		HttpDataSource source;
		long size, read;
		int position;
		bool playing, released;
		readonly Stopwatch clock = new Stopwatch();
		Timer timer;

		public static void init(EventPoster p)
		{
			poster = p;
		}

		public static void registerHttpDataSourceFactory(HttpDataSourceFactory f)
		{
			factory = f;
		}

		// Keys are kept by name as the library would keep them; the stand-in decrypts nothing, so it records only which key each one needs.
		public static void addUserKeyEncryptedDER(string name, string deviceKeyName, byte[] encryptedDer)
		{
			lock (userKeys)
				userKeys[name] = deviceKeyName;
		}

		public static void addContentKeyEncrypted(string name, string userKeyName, byte[] encrypted)
		{
			lock (userKeys)
				contentKeys[name] = userKeyName;
		}

		public Player(object weakThis)
		{
			this.weakThis = weakThis;
		}

		public void setDataSource(string path, string[] keys, string[] values)
		{
			this.path = path;
			headerNames = keys;
			headerValues = values;
		}

		public void prepareAsync()
		{
			new Thread(prepare) { IsBackground = true }.Start();
		}

		void prepare()
		{
			int i = path.IndexOf("#pdtb-content-id=");
			if (i >= 0)
			{
				string userKey;
				lock (userKeys)
					if (!contentKeys.TryGetValue(path.Substring(i + 17), out userKey) || !userKeys.ContainsKey(userKey))
					{
						post(100, 1, ErrorNoKey);
						return;
					}
			}
			HttpDataSource s;
			try
			{
				// A file URL is read as the toolkit writes it: "file://" or "file:", the path unescaped, then any fragment.
				string file = path.Split('#')[0];
				s = path.StartsWith("file:") ? new FileSource(file.Substring(file.StartsWith("file://") ? 7 : 5)) : factory(path, 0);
				if (s.connect(path, headerNames, headerValues, 0) != 0)
					s = null;
			}
			catch (Exception)
			{
				s = null;
			}
			lock (this)
			{
				if (released)
				{
					s?.disconnect();
					return;
				}
				source = s;
				size = s == null ? 0 : s.getSize();
			}
			post(s == null ? 100 : 1, s == null ? 1 : 0, s == null ? ErrorIo : 0);
		}

		public void start()
		{
			lock (this)
			{
				if (playing || source == null)
					return;
				playing = true;
				clock.Restart();
				timer = new Timer(tick, null, 0, 100);
			}
		}

		public void pause()
		{
			lock (this)
			{
				position = getCurrentPosition();
				playing = false;
				timer?.Dispose();
			}
		}

		public void stop()
		{
			pause();
		}

		public void seekTo(int ms)
		{
			lock (this)
			{
				position = getDuration() > 0 ? Math.Min(ms, getDuration()) : ms;
				read = (long)position * BytesPerMs;
				clock.Restart();
			}
			post(4, 0, 0);
		}

		public int getCurrentPosition()
		{
			lock (this)
			{
				long ms = position + (playing ? clock.ElapsedMilliseconds : 0);
				return (int)(getDuration() > 0 ? Math.Min(ms, getDuration()) : ms);
			}
		}

		// Zero when the size is unknown, as for a live stream.
		public int getDuration()
		{
			return (int)(Math.Max(size, 0) / BytesPerMs);
		}

		public bool isPlaying()
		{
			return playing;
		}

		public void setVolume(float left, float right)
		{
		}

		public void reset()
		{
			lock (this)
			{
				pause();
				source?.disconnect();
				source = null;
				size = read = position = 0;
			}
		}

		public void release()
		{
			lock (this)
			{
				reset();
				released = true;
			}
		}

		// Reads the media as far as the clock has played it, and completes at its end.
		// A tick that finds the player busy, as with another tick still reading, leaves the reading to that one.
		void tick(object state)
		{
			int what = 0;
			if (!Monitor.TryEnter(this))
				return;
			try
			{
				if (!playing)
					return;
				int ms = getCurrentPosition();
				long until = size > 0 ? Math.Min((long)ms * BytesPerMs, size) : (long)ms * BytesPerMs;
				byte[] buffer = new byte[65536];
				while (read < until && what == 0)
				{
					long n = source.readAt(read, buffer, Math.Min(buffer.Length, until - read));
					read += n;
					what = n < 0 ? 100 : n == 0 ? 2 : 0;
				}
				if (size > 0 && ms >= getDuration())
					what = 2;
				if (what != 0)
					pause();
			}
			finally
			{
				Monitor.Exit(this);
			}
			if (what != 0)
				post(what, what == 100 ? 1 : 0, what == 100 ? ErrorIo : 0);
		}

		void post(int what, int arg1, int arg2)
		{
			if (!released)
				poster(weakThis, what, arg1, arg2, null);
		}

		sealed class FileSource : HttpDataSource
		{
			readonly FileStream file;

			public FileSource(string path)
			{
				file = File.OpenRead(path);
			}

			public int connect(string uri, string[] headerNames, string[] headerValues, long offset)
			{
				return 0;
			}

			public void disconnect()
			{
				file.Dispose();
			}

			public long readAt(long offset, byte[] buffer, long size)
			{
				file.Position = offset;
				return file.Read(buffer, 0, (int)size);
			}

			public long getSize()
			{
				return file.Length;
			}
		}
	}
}
