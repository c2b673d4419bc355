/*
 * Exercises the download queue end to end: through the program's list and player windows, through
 * a separate process started with -background, and through a DownloadManager and player factory
 * assembled in Joined or directly inside a test. Small static helpers build links from JSON, read
 * item names from a link iterable or a list window, select a row and send a key to it, and find a
 * button by its text anywhere in a control tree. Every test that makes a directory with NewDir
 * deletes it at the end. The xUnit collection attribute keeps these tests from running in parallel
 * with the other tests of the "Program" collection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using AlraTec;
using com.quadazo.apptoolkit.javaish.content;
using com.quadazo.apptoolkit.javaish.download;
using com.quadazo.apptoolkit.javaish.drm;
using com.quadazo.apptoolkit.javaish.http.client;
using com.quadazo.apptoolkit.javaish.media;
using com.quadazo.apptoolkit.javaish.util;
using com.quadazo.apptoolkit.javaish.webapi;
using com.quadazo.apptoolkit.shared.content;
using com.quadazo.apptoolkit.shared.download;
using com.quadazo.apptoolkit.shared.json.stream;
using com.quadazo.apptoolkit.shared.webapi;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Downloads through the running program (ProgramFixture), a -background start of AlraTec.exe, and the protected
	/// downloads of the service stand-in through the toolkit joined as Program.Main joins it.
	/// </summary>
	[Collection("Program")]
	public class DownloadTests
	{
		/// <summary>
		/// Base of the book urls built by Book; the id and a trailing slash are appended to it.
		/// </summary>
		const string Books = "https://member.content.example/content/api/books/";
		readonly ProgramFixture f;

		public DownloadTests(ProgramFixture fixture)
		{
			f = fixture;
		}

		/// <summary>
		/// Each call makes a fresh directory under the temp path, named with a new GUID so that no
		/// two tests or runs share files; the caller deletes it.
		/// </summary>
		static string NewDir()
		{
			var dir = Path.Combine(Path.GetTempPath(), "download-tests-" + Guid.NewGuid());
			Directory.CreateDirectory(dir);
			return dir;
		}

		static Link Read(string json)
		{
			return Link.fromJson(new NonBufferedJsonReader(json));
		}

		/// <summary>
		/// Builds a protected book link whose url, content id and download authorization url all
		/// end in the id, so Book(1001) gives the content id whose .ao and .mp3 files the first
		/// protected test looks for.
		/// </summary>
		static Link Book(int id)
		{
			return Read("{\"name\":\"Book " + id + "\",\"url\":\"" + Books + id + "/\",\"daisy_content_id\":\"us-quadazo-book-" + id + "\",\"user_key_url\":\"https://secure.content-library.example/content/api/user_key/\",\"download_authorization_url\":\"https://secure.content-library.example/content/api/download_authorization/us-quadazo-book-" + id + "/\"}");
		}

		/// <summary>
		/// Walks the Java-style iterator and casts each element to Link, so an element of any other
		/// type throws InvalidCastException.
		/// </summary>
		static string[] Names(java.lang.Iterable links)
		{
			var names = new System.Collections.Generic.List<string>();
			for (var i = links.iterator(); i.hasNext();)
				names.Add(((Link)i.next()).getName());
			return names.ToArray();
		}

		/// <summary>
		/// Reads the item texts of the form's only ListFormListView; Single throws if the form
		/// holds none or several.
		/// </summary>
		static string[] Names(ListForm form)
		{
			return form.Controls.OfType<ListFormListView>().Single().Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
		}

		/// <summary>
		/// Clears the selection and selects just the given row, so the key sent through ProcessKey
		/// acts on that item alone.
		/// </summary>
		static void Press(ListForm form, int index, Keys key)
		{
			var list = form.Controls.OfType<ListFormListView>().Single();
			list.SelectedIndices.Clear();
			list.SelectedIndices.Add(index);
			form.ProcessKey(key);
		}

		/// <summary>
		/// Depth-first search: each child is either the wanted Button or is searched recursively,
		/// and FirstOrDefault keeps the first non-null result in child order, giving null when no
		/// button has that text.
		/// </summary>
		static Button Button(Control control, string text)
		{
			return control.Controls.Cast<Control>().Select(c => c is Button && c.Text == text ? (Button)c : Button(c, text)).FirstOrDefault(b => b != null);
		}

		[Fact]
		public void ListAndPlayerQueueDownloadsInOrderAndTheirWindowsCancelThem()
		{
			// A server that never answers keeps the first download running and the second waiting.
			var silent = new TcpListener(IPAddress.Loopback, 0);
			// Port 0 lets the system pick a free port; the listener accepts connections but
			// nothing ever answers them.
			silent.Start();
			var audio = "|,\"recording_url\":\"http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/";
			var form = f.Open(f.Serve("queue", "Queue", "", "First|q1" + audio + "1.mp3\"", "Second|q2" + audio + "2.mp3\""));
			f.Ui(() => {
				// Ctrl+D on row 0 queues the first download; Return on row 1 opens the second item
				// in the player, whose title the next wait checks.
				Press(form, 0, Keys.Control | Keys.D);
				Press(form, 1, Keys.Return);
			});
			f.WaitFor(() => Program.PlayerForm != null && Program.PlayerForm.Text == "Second", "the player");
			// Ctrl+D in the player queues the playing item behind the first, which is still
			// waiting for a reply.
			f.Ui(() => Program.PlayerForm.ProcessKey(Keys.Control | Keys.D));
			// The pending file lists both links in request order, the running head included.
			Assert.Equal(new[] { "First", "Second" }, Names(new FilesystemLinkSequenceStore(Path.Combine(Program.LocalApplicationDirectoryPath, "pendingDownloads.json")).getLinks()));
			var windows = f.Ui(() => Program.DownloadForms.Values.ToArray());
			Assert.Equal(new[] { "Downloading First", "Downloading Second" }, windows.Select(w => w.Text));
			// Cancelling each window must empty the queue, remove the windows from
			// Program.DownloadForms and leave no download for the first link.
			f.Ui(() => {
				foreach (var window in windows)
					Button(window, "Cancel").PerformClick();
			});
			Assert.Equal(0, f.Ui(() => Program.DownloadManager.getQueueSize()));
			Assert.Empty(f.Ui(() => Program.DownloadForms.Keys.ToArray()));
			Assert.False(f.Ui(() => Program.DownloadManager.has(new Link("", f.Root + "q1"))));
			f.Ui(Program.PlayerForm.Close);
			f.Ui(form.Close);
			// The listener is stopped only now, so the first download stays unanswered until it
			// has been cancelled.
			silent.Stop();
		}

		[Fact]
		public void DownloadsListShowsASequenceOnceAndPlaysAndDeletesLocalFiles()
		{
			// The same three 8000-byte pages serve both sequence parts and the single item.
			foreach (var name in new[] { "1", "2", "s" })
				f.Pages["dl/" + name + ".mp3"] = new string('x', 8000);
			var audio = "|,\"recording_url\":\"" + f.Root + "dl/";
			// is_recording_sequence marks Saga as a sequence, so Ctrl+Shift+D later downloads its
			// parts as one group and the downloads list shows it once.
			f.Serve("dl/saga", "Saga", ",\"is_recording_sequence\":true", "Part 1|dl/p1" + audio + "1.mp3\"", "Part 2|dl/p2" + audio + "2.mp3\"");
			var form = f.Open(f.Serve("dl", "Shelf", "", "Saga|dl/saga|,\"type\":\"category\"", "Single|dl/single" + audio + "s.mp3\""));
			// The download windows go to the background at once, so completion brings no "play it now?" question.
			f.Ui(() => {
				Press(form, 1, Keys.Control | Keys.D);
				Button(Program.DownloadForms.Values.Single(), "Continue in Background").PerformClick();
				// Return on row 0 opens the Saga category in the same form; the next wait checks
				// for its title.
				Press(form, 0, Keys.Return);
			});
			f.WaitFor(() => form.Text == "Saga", "the sequence");
			f.Ui(() => {
				// Ctrl+Shift+D inside the opened sequence downloads the whole sequence; Single
				// requires exactly one download window to be open at this point.
				form.ProcessKey(Keys.Control | Keys.Shift | Keys.D);
				Button(Program.DownloadForms.Values.Single(), "Continue in Background").PerformClick();
			});
			f.WaitFor(() => Program.DownloadManager.getQueueSize() == 0, "the downloads");
			f.Ui(() => form.LoadItem(Program.ContentLoader.getDownloadsLink("Downloads")));
			f.WaitFor(() => form.Text == "Downloads", "the downloads list");
			// Two rows, not three: both parts appear under the single Saga entry.
			Assert.Equal(new[] { "Saga", "Single" }, f.Ui(() => Names(form)));
			f.Ui(() => Press(form, 1, Keys.Return));
			f.WaitFor(() => Program.PlayerForm != null && Program.PlayerForm.Text == "Single" && Program.PlayerForm.CanPause, "playback");
			// The pause leaves time for any further fetch; a single request for s.mp3, made by the
			// download itself, shows playback read the local file.
			Thread.Sleep(300);
			Assert.Single(f.Requests, "/dl/s.mp3");
			f.Ui(Program.PlayerForm.Close);
			// getAudioFileUrl gives a file URI; LocalPath turns it into the path checked before
			// and after deletion.
			var file = f.Ui(() => new Uri(Program.DownloadManager.getAudioFileUrl(new Link("", f.Root + "dl/single"))).LocalPath);
			Assert.True(File.Exists(file));
			// Delete on the row removes the list entry and the audio file on disk together.
			f.Ui(() => Press(form, 1, Keys.Delete));
			Assert.Equal(new[] { "Saga" }, f.Ui(() => Names(form)));
			Assert.False(File.Exists(file));
			f.Ui(form.Close);
		}

		/// <summary>
		/// Runs the built program under xvfb-run and mono with -background and its app data
		/// directory set to the profile through the environment, then returns the exit code; a run
		/// longer than 60 seconds fails the test.
		/// </summary>
		static int StartInBackground(string profile)
		{
			var start = new ProcessStartInfo("xvfb-run", "-a mono \"" + typeof(Program).Assembly.Location + "\" -background") { UseShellExecute = false };
			start.EnvironmentVariables["ZENROLIO_APPDATA_DIR"] = profile;
			var process = Process.Start(start);
			Assert.True(process.WaitForExit(60000), "AlraTec -background did not end");
			return process.ExitCode;
		}

		[Fact]
		public void BackgroundStartDrainsTheQueueThenEndsAndWithoutOneEndsAtOnce()
		{
			var profile = NewDir();
			f.Pages["bg/1.mp3"] = new string('1', 3000);
			f.Pages["bg/2.mp3"] = new string('2', 5000);
			// Two plain links whose recordings are 3000 and 5000 bytes, so the sizes recorded
			// afterwards tell the two files apart.
			var links = new[] { "1", "2" }.Select(n => Read("{\"name\":\"" + n + "\",\"url\":\"" + f.Root + "bg/" + n + "\",\"recording_url\":\"" + f.Root + "bg/" + n + ".mp3\"}")).ToArray();
			var queue = new java.util.ArrayList();
			foreach (var link in links)
				queue.add(link);
			// Writes the queue file before the process starts, as an earlier run would have left
			// it.
			new FilesystemLinkSequenceStore(Path.Combine(profile, "pendingDownloads.json")).setLinks(queue);
			// The process must end by itself with exit code 0 once the queue is drained.
			Assert.Equal(0, StartInBackground(profile));
			var index = new FilesystemDownloadIndex(Path.Combine(profile, "downloads.json"), profile);
			// The index in the profile records each file at exactly its served size, in link
			// order.
			Assert.Equal(new long[] { 3000, 5000 }, links.Select(l => index.getAudioFileSize(l)));
			Assert.Empty(Names(new FilesystemLinkSequenceStore(Path.Combine(profile, "pendingDownloads.json")).getLinks()));
			// A second start finds the queue empty and must still end with 0 instead of waiting.
			Assert.Equal(0, StartInBackground(profile));
			Directory.Delete(profile, true);
		}

		/// <summary>The toolkit's download and player objects, made as Program.Main makes them, on the program's UI thread.</summary>
		sealed class Joined
		{
			/// <summary>
			/// Each Joined owns its own directory, which holds the token, key, authorization, index
			/// and queue files.
			/// </summary>
			public readonly string Dir = NewDir();
			public OAuthCapableApiClient Api;
			public FilesystemDownloadIndex Index;
			public DownloadManager Downloads;
			public HighLevelPlayer.Factory Players;

			public Joined(ProgramFixture f, string user, string password, Action<Joined> afterLogin)
			{
				f.Ui(() => {
					// Wraps the current SynchronizationContext so toolkit callbacks are posted
					// back to the thread running this lambda.
					var ui = new SynchronizationContextExecutor(SynchronizationContext.Current);
					var scheduler = new WindowsFormsDelayedCallScheduler();
					var keys = new FilesystemKeyExchangeStore(Path.Combine(Dir, "userkey.kxo"));
					var pdtb = new FilesystemPdtbAuthorizationStore(Dir);
					Api = new OAuthCapableApiClient(new JavaishHttpClient(new ThreadPerTaskExecutor(), ui), "Zenrolio-Windows/1.0 Windows", new BareFileAccessTokenStore(Path.Combine(Dir, "auth.json")), "YOUR_OAUTH_CLIENT_ID", null);
					Index = new FilesystemDownloadIndex(Path.Combine(Dir, "downloads.json"), Dir);
					// The manager and the player factory share the api client, key exchange store,
					// pdtb store and scheduler; the factory also takes the manager itself.
					Downloads = new DownloadManager(Api, new JavaishDownloaderFactory(ui, Dir), Index, keys, new FilesystemLinkListStore(Dir), pdtb, new FilesystemLinkSequenceStore(Path.Combine(Dir, "pendingDownloads.json")), scheduler);
					Players = new HighLevelPlayer.Factory(Api, Downloads, new FilesystemItemPlaybackPositionStore(Path.Combine(Dir, "itemPlaybackPositions.json")), keys, new ZenrolioPlayMediaPlayerFactory(ui), pdtb, scheduler);
					// afterLogin runs from the login reply handler, so the constructor returns
					// before it does and callers must wait for what it sets.
					Api.logIn(user, password, new ResponseHandlerAdapter(response => afterLogin(this)), null);
				});
			}
		}

		[Fact]
		public void ProtectedDownloadIsAuthorizedResyncedWhenExpiredPlaysAndGoesAtLogout()
		{
			ContentDownload download = null;
			// download is assigned only inside the login callback, which is why the wait checks
			// for non-null before isDone.
			var j = new Joined(f, "alice", "wonderland", x => download = x.Downloads.enqueue(Book(1001)));
			f.WaitFor(() => download != null && download.isDone(), "the protected download");
			Assert.False(download.hasFailed());
			// A protected download leaves the user key plus the book's .ao and .mp3 files, both
			// named by its content id.
			var files = new[] { "userkey.kxo", "us-quadazo-book-1001.ao", "us-quadazo-book-1001.mp3" }.Select(n => Path.Combine(j.Dir, n)).ToArray();
			Assert.All(files, path => Assert.True(File.Exists(path), path));
			HighLevelPlayer player = null;
			f.Ui(() => {
				var link = j.Index.get(Book(1001));
				// Replaces the stored authorization with one that expired at the epoch, so playing
				// must resync it; the assertion after playback checks the expiration now lies in
				// the future.
				j.Index.put(link.withDownloadAuthorization(new DownloadAuthorization(link.getDownloadAuthorizationInstanceUrl(), null, null, new java.util.Date(0))));
				player = j.Players.newPlayer(download.getPlaylist());
				player.play();
			});
			// The stand-in media player refuses protected audio whose content key was not registered.
			f.WaitFor(() => player.canSeek() && player.getCurrentPosition() > 0, "the protected download to play");
			Assert.Null(f.Ui(() => player.getErrorMessage()));
			Assert.True(f.Ui(() => j.Downloads.getDownloadAuthorization(Book(1001)).getExpiration().getTime() > java.lang.System.currentTimeMillis()));
			f.Ui(() => {
				player.stopPlayback();
				// Logout must drop the download together with its .mp3 and .ao files.
				j.Api.logOut();
			});
			Assert.False(f.Ui(() => j.Downloads.has(Book(1001))));
			Assert.False(File.Exists(files[2]) || File.Exists(files[1]));
			Directory.Delete(j.Dir, true);
		}

		[Fact]
		public void AuthorizationSyncRemovesWhatTheServiceNoLongerLists()
		{
			ContentDownload download = null;
			var j = new Joined(f, "bob", "builder", x => download = x.Downloads.enqueue(Book(1002)));
			f.WaitFor(() => download != null && download.isDone(), "the protected download");
			var synced = false;
			f.Ui(() => {
				// Bob never downloaded book 1001, so the service lists no authorization of his for it.
				j.Index.put(Book(1001).withDownloadAuthorization(new DownloadAuthorization("https://secure.content-library.example/content/api/download_authorizations/us-quadazo-book-1001/", null, null, null)));
				// syncDownloadAuthorizations calls the action when done; the flag it sets is
				// polled next.
				j.Downloads.syncDownloadAuthorizations(new ActionAdapter(() => synced = true));
			});
			f.WaitFor(() => synced, "the sync");
			// Only the real download remains, because the service listed no authorization for the
			// injected 1001 entry.
			Assert.Equal(new[] { "Book 1002" }, f.Ui(() => Names(j.Downloads.getAllLinks())));
			f.Ui(() => j.Downloads.remove(Book(1002)));
			Directory.Delete(j.Dir, true);
		}

		/// <summary>Records the downloads started; none of them ever reports.</summary>
		sealed class StartedDownloads : DownloaderFactory, Downloader, DownloadTask
		{
			/// <summary>
			/// Every url passed to startDownloadTask, in call order, so the queue test can see
			/// which downloads were begun.
			/// </summary>
			public readonly System.Collections.Generic.List<string> Urls = new System.Collections.Generic.List<string>();
			/// <summary>
			/// One object acts as factory, downloader and task, and the listener is never kept, so
			/// no download ever finishes or fails and the queue head keeps running.
			/// </summary>
			public Downloader newDownloader(DownloadListener listener) { return this; }
			public bool isPersistent() { return false; }
			/// <summary>
			/// Last throws when no task has been started yet.
			/// </summary>
			public string getSourceUrl() { return Urls.Last(); }
			public void cancel() { }
			public void shutdown() { }
			public DownloadTask startDownloadTask(string url)
			{
				Urls.Add(url);
				return this;
			}
		}

		[Fact]
		public void QueueKeepsItsOrderInItsFileAcrossARestart()
		{
			var dir = NewDir();
			var started = new StartedDownloads();
			// Each call builds a fresh manager over the same directory and the same
			// StartedDownloads, so a second call acts as a restart that reloads the queue from its
			// file.
			Func<DownloadManager> start = () => new DownloadManager(new OAuthCapableApiClient(null, "", new BareFileAccessTokenStore(Path.Combine(dir, "auth.json")), "", null), started, new FilesystemDownloadIndex(Path.Combine(dir, "downloads.json"), dir), new FilesystemKeyExchangeStore(Path.Combine(dir, "userkey.kxo")), new FilesystemLinkListStore(dir), new FilesystemPdtbAuthorizationStore(dir), new FilesystemLinkSequenceStore(Path.Combine(dir, "pendingDownloads.json")), null);
			var first = start();
			// The enqueue order c, a, b, d is deliberately not sorted, so any reordering of the
			// file shows in the result.
			foreach (var name in new[] { "c", "a", "b", "d" })
				first.enqueue(Read("{\"name\":\"" + name + "\",\"url\":\"https://secure.example/" + name + "\",\"recording_url\":\"https://audio.content.example/" + name + ".mp3\"}"));
			// A waiting download that is removed is gone from the file too.
			first.remove(new Link("", "https://secure.example/d"));
			var restarted = start();
			Assert.Equal(new[] { "c", "a", "b" }, Names(restarted.getAllLinks()));
			// Only the head runs, and after the restart it runs again.
			Assert.Equal(new[] { "https://audio.content.example/c.mp3", "https://audio.content.example/c.mp3" }, started.Urls);
			var pending = new FilesystemLinkSequenceStore(Path.Combine(dir, "pendingDownloads.json"));
			// Rewriting the file with what was read from it must keep the same order.
			pending.setLinks(pending.getLinks());
			Assert.Equal(new[] { "c", "a", "b" }, Names(new FilesystemLinkSequenceStore(Path.Combine(dir, "pendingDownloads.json")).getLinks()));
			Directory.Delete(dir, true);
		}
	}
}
