/*
 * Plays audio through the toolkit's media player factory against an HttpListener on a free port
 * shared by the whole class, with an Inline executor so callbacks run on the thread that triggers
 * them. Play wires one Listener to the prepare, completion and error events, starts playback as
 * soon as the player is prepared, and returns the first ending reported as text, failing when
 * nothing ends within 10 seconds.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using com.quadazo.apptoolkit.javaish.media;
using com.quadazo.apptoolkit.shared.content;
using com.quadazo.apptoolkit.shared.media;
using Xunit;

namespace Tests
{
	public class MediaPlayerTests
	{
		static readonly string Url = "http://127.0.0.1:" + LocalPort.Free() + "/";

		class Inline : java.util.concurrent.Executor
		{
			public void execute(java.lang.Runnable r) { r.run(); }
		}

		class Listener : MediaPlayer.OnPreparedListener, MediaPlayer.OnCompletionListener, MediaPlayer.OnErrorListener
		{
			public readonly TaskCompletionSource<string> End = new TaskCompletionSource<string>();
			/// <summary>
			/// Starting from onPrepared means prepareAsync alone is enough to get playback running.
			/// </summary>
			public void onPrepared(MediaPlayer mp) { mp.start(); }
			public void onCompletion(MediaPlayer mp) { End.TrySetResult("completed at " + mp.getCurrentPosition()); }
			/// <summary>
			/// TrySetResult keeps only the first outcome; returning true reports the error as
			/// handled.
			/// </summary>
			public bool onError(MediaPlayer mp, int what, int extra) { End.TrySetResult("error " + what); return true; }
		}

		static string Play(string url)
		{
			var player = new ZenrolioPlayMediaPlayerFactory(new Inline()).newMediaPlayer(url);
			var listener = new Listener();
			player.setOnPreparedListener(listener);
			player.setOnCompletionListener(listener);
			player.setOnErrorListener(listener);
			player.prepareAsync();
			Assert.True(listener.End.Task.Wait(10000));
			player.release();
			return listener.End.Task.Result;
		}

		[Fact]
		public void PlaysServedFileToCompletion()
		{
			// 4800 bytes play for 300 ms at the stand-in's 128 kbit/s.
			var listener = new HttpListener();
			listener.Prefixes.Add(Url);
			listener.Start();
			long served = 0;
			ThreadPool.QueueUserWorkItem(_ => {
				try {
					while (true) {
						var context = listener.GetContext();
						var range = context.Request.Headers["Range"];
						// A Range header such as bytes=1200- gives the start offset; the reply
						// then carries the rest of the 4800 bytes with status 206.
						int from = range == null ? 0 : int.Parse(range.Substring(6).TrimEnd('-'));
						context.Response.StatusCode = range == null ? 200 : 206;
						context.Response.ContentType = "audio/mpeg";
						context.Response.ContentLength64 = 4800 - from;
						context.Response.OutputStream.Write(new byte[4800 - from], 0, 4800 - from);
						// Counts bytes across all requests, so the check below holds whether
						// playback used one request or resumed with ranges.
						Interlocked.Add(ref served, 4800 - from);
						context.Response.Close();
					}
				} catch (System.Exception) {
				}
			});
			try {
				Assert.Equal("completed at 300", Play(Url + "book.mp3"));
				Assert.True(Interlocked.Read(ref served) >= 4800);
			} finally {
				listener.Close();
			}
		}

		[Fact]
		public void RefusesProtectedItemWithoutContentKey()
		{
			// A content id fragment whose key was never registered makes the player report error
			// 1.
			Assert.Equal("error 1", Play(Url + "book.mp3#pdtb-content-id=unlicensed"));

			// The playlist player left without a media player by that error can still have the item removed.
			var items = new java.util.ArrayList();
			items.add(new PlaylistItem(Url + "book.mp3#pdtb-content-id=unlicensed", false, "https://member.content.example/content/api/positions/books/1001/"));
			// Only the media player factory is given; every other collaborator is null.
			var player = new HighLevelPlayer.Factory(null, null, null, null, new ZenrolioPlayMediaPlayerFactory(new Inline()), null, null).newPlayer(new Playlist(null, items, false, null, null));
			player.startPlaybackAtPlaylistPosition(0);
			// Polls for the error message for at most 100 rounds of 50 ms, about 5 seconds.
			for (int i = 0; i < 100 && player.getErrorMessage() == null; i++)
				Thread.Sleep(50);
			Assert.Equal("Zenrolio was unable to play this content.", player.getErrorMessage());
			player.removePlaylistItem(0);
			// Removing the only item leaves no current item, reported as position -1.
			Assert.Equal(-1, player.getPlaylistPosition());
		}
	}
}
