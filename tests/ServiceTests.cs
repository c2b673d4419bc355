/*
 * Builds the client, stores, download manager and content loader in a fresh temporary directory
 * for each test, with MainLoop as the single thread that delivers every response and delayed call.
 * Next starts one request on that thread and blocks until its Sink receives the first result, a
 * value or an error object. Tests then check sign-in, mail-check listeners, the response type each
 * content URL loads as, presets, and playback positions.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlraTec;
using com.quadazo.apptoolkit.javaish.content;
using com.quadazo.apptoolkit.javaish.download;
using com.quadazo.apptoolkit.javaish.drm;
using com.quadazo.apptoolkit.javaish.http.client;
using com.quadazo.apptoolkit.javaish.util;
using com.quadazo.apptoolkit.javaish.webapi;
using com.quadazo.apptoolkit.shared.content;
using com.quadazo.apptoolkit.shared.http.client;
using com.quadazo.apptoolkit.shared.mail;
using com.quadazo.apptoolkit.shared.mainloop;
using com.quadazo.apptoolkit.shared.util;
using com.quadazo.apptoolkit.shared.webapi;
using com.quadazo.apptoolkit.teamtalk;
using java.util.concurrent;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The toolkit joined as Program.Main joins it, against the service stand-in (stubs/server, started by run-tests.sh).
	/// </summary>
	public class ServiceTests
	{
		const string Api = "https://member.content.example/content/api/";

		/// <summary>One thread plays the UI thread: deliveries and delayed calls run there in order.</summary>
		sealed class MainLoop : Executor, DelayedCallScheduler
		{
			readonly BlockingCollection<java.lang.Runnable> queue = new BlockingCollection<java.lang.Runnable>();

			public MainLoop()
			{
				// A single consumer thread runs the runnables strictly in the order they were
				// queued.
				new Thread(() => { foreach (var r in queue.GetConsumingEnumerable()) r.run(); }) { IsBackground = true }.Start();
			}

			public void execute(java.lang.Runnable r) { queue.Add(r); }

			public Cancelable callAfterDelay(int delayMs, java.lang.Runnable r)
			{
				var canceled = new CancellationTokenSource();
				// The delay runs on a timer task and the call is then queued to the loop thread;
				// cancellation is checked only when it runs, so a cancel any time before that
				// skips it.
				Task.Delay(delayMs).ContinueWith(t => execute(new ActionAdapter(() => { if (!canceled.IsCancellationRequested) r.run(); })));
				return new CancelCall(canceled);
			}

			sealed class CancelCall : Cancelable
			{
				readonly CancellationTokenSource source;
				public CancelCall(CancellationTokenSource source) { this.source = source; }
				public void cancel() { source.Cancel(); }
			}
		}

		/// <summary>A listener for one mail check that removes itself when called.</summary>
		sealed class OneCheck : MailChecker.OnCompletionListener
		{
			public int Calls;
			/// <summary>
			/// Removes itself while being notified, so each listener counts exactly one completion
			/// across later checks.
			/// </summary>
			public void onCompletion(MailChecker checker) { Calls++; checker.removeOnCompletionListener(this); }
		}

		sealed class Sink : Response.Listener, Response.ErrorListener, PresetManager.CheckCallback, MailChecker.Callback
		{
			/// <summary>
			/// Gets whatever the request reports, whether a response, an error or a check result;
			/// Next takes the first one.
			/// </summary>
			public readonly BlockingCollection<object> Results = new BlockingCollection<object>();
			public void onResponse(object o) { Results.Add(o); }
			public void onErrorResponse(HttpClientError e) { Results.Add(e); }
			public void onPresetCheckResult(bool b) { Results.Add(b); }
			public void onMailCheckResult(bool b) { Results.Add(b); }
		}

		readonly MainLoop loop = new MainLoop();
		readonly OAuthCapableApiClient apiClient;
		readonly PresetManager presetManager;
		readonly ContentLoader contentLoader;

		public ServiceTests()
		{
			// A new directory per test instance keeps tokens, presets and positions from leaking
			// between tests.
			var dir = Path.Combine(Path.GetTempPath(), "service-tests-" + Guid.NewGuid());
			Directory.CreateDirectory(dir);
			apiClient = new OAuthCapableApiClient(new JavaishHttpClient(new ThreadPerTaskExecutor(), loop), "Zenrolio-Windows/1.0 Windows", new BareFileAccessTokenStore(Path.Combine(dir, "auth.json")), "YOUR_OAUTH_CLIENT_ID", null);
			var positions = new FilesystemItemPlaybackPositionStore(Path.Combine(dir, "itemPlaybackPositions.json"));
			var keyExchangeStore = new FilesystemKeyExchangeStore(Path.Combine(dir, "userkey.kxo"));
			var lists = new FilesystemLinkListStore(dir);
			presetManager = new PresetManager(apiClient, new FilesystemPresetStore(Path.Combine(dir, "presets.json")));
			var downloadManager = new DownloadManager(apiClient, new JavaishDownloaderFactory(loop, dir), new FilesystemDownloadIndex(Path.Combine(dir, "downloads.json"), dir), keyExchangeStore, lists, new FilesystemPdtbAuthorizationStore(dir), new FilesystemLinkSequenceStore(Path.Combine(dir, "pendingDownloads.json")), loop);
			contentLoader = new ContentLoader(apiClient, new TeamTalkChatSession.Factory(loop, 2), downloadManager, positions, keyExchangeStore, lists, presetManager, loop);
		}

		object Next(Action<Sink> start)
		{
			var sink = new Sink();
			// Starts the request on the loop thread, as the toolkit expects its calls to come from
			// there.
			loop.execute(new ActionAdapter(() => start(sink)));
			// Waits up to 20 s for one result and fails otherwise.
			Assert.True(sink.Results.TryTake(out var result, 20000), "no reply from the service stand-in");
			return result;
		}

		object Load(string url)
		{
			return Next(s => contentLoader.loadContent(new Link("Item", url), s, s));
		}

		static string[] Names(object list)
		{
			var items = ((LinkList)list).getItems();
			return Enumerable.Range(0, items.size()).Select(i => ((Link)items.get(i)).getName()).ToArray();
		}

		static void Until(Func<bool> condition, string what)
		{
			// Retries for up to 50 × 100 ms, about 5 s, then checks once more so the assertion
			// sees the final state.
			for (int i = 0; i < 50 && !condition(); i++)
				Thread.Sleep(100);
			Assert.True(condition(), what);
		}

		void LogIn()
		{
			// A successful login reports null to the response listener.
			Assert.Null(Next(s => apiClient.logIn("alice", "wonderland", s, s)));
		}

		[Fact]
		public void SignInTurnsTheSamplerIntoTheMemberHome()
		{
			var sampler = (LinkList)Next(s => contentLoader.loadContent(contentLoader.getEntryPointLink(), s, s));
			Assert.Equal("sampler", sampler.getType());
			Assert.Equal("home", ((Link)sampler.getItems().get(0)).getType());
			// Before logging in, member content loads as a login request.
			Assert.IsType<ContentLoader.LoginRequest>(Load(Api + "music/"));
			LogIn();
			var checker = new MailChecker(apiClient);
			var first = new OneCheck();
			var second = new OneCheck();
			checker.addOnCompletionListener(first);
			checker.addOnCompletionListener(second);
			Assert.Equal(true, Next(s => checker.check(s)));
			Assert.IsType<bool>(Next(s => checker.check(s)));
			// Both listeners ran on the first check only, since each removed itself then.
			Assert.Equal(new[] { 1, 1 }, new[] { first.Calls, second.Calls });
			var home = (LinkList)Next(s => contentLoader.loadContent(contentLoader.getEntryPointLink(), s, s));
			Assert.Equal("home", home.getType());
			Assert.Contains("Music Library", Names(home));
		}

		[Fact]
		public void WrongPasswordGivesTheServiceError()
		{
			var error = Next(s => apiClient.logIn("alice", "not her password", s, s));
			Assert.Equal("The username or password is incorrect.", Assert.IsType<ApiError>(error).getMessage());
			Assert.False(apiClient.isLoggedIn());
		}

		[Theory]
		[InlineData("music/", "LinkList")]
		[InlineData("podcasts/", "LinkList")]
		[InlineData("iblink/talk/", "Playlist")]
		[InlineData("morning-mix/", "Playlist")]
		[InlineData("jazz.pls", "Playlist")]
		[InlineData("featured/", "Playlist")]
		[InlineData("chat/lobby/", "Parameters")]
		[InlineData("guide/", "InternalWebLink")]
		[InlineData("notes/", "ExternalWebLink")]
		[InlineData("premium/", "Detour")]
		[InlineData("regional/", "ApiError")]
		public void ListItemLoadsAsItsResponseType(string path, string type)
		{
			LogIn();
			// Compares the simple type name of whatever loaded, including error and detour types.
			Assert.Equal(type, Load(Api + path).GetType().Name);
		}

		[Fact]
		public void PresetAddedIsListedThenRemoved()
		{
			LogIn();
			var link = new Link("Late Train", Api + "music/late-train/");
			loop.execute(new ActionAdapter(() => presetManager.add(link)));
			// Adding is asynchronous, so the presets list is reloaded until the item appears.
			Until(() => Names(Load("quadazo:presets")).Contains("Late Train"), "the preset to be listed");
			loop.execute(new ActionAdapter(() => presetManager.remove(link)));
			Until(() => Next(s => presetManager.check(link, s)).Equals(false), "the preset to be removed");
		}

		[Fact]
		public void PlaybackPositionPutIsReadBackAndRecentlyPlayed()
		{
			LogIn();
			var url = Api + "positions/podcasts/garden-hour-2/";
			Next(s => apiClient.performRequest(new ItemPlaybackPositionPutRequest(url, new ItemPlaybackPosition(new java.util.Date(), 42000, 120000), s, s)));
			var position = (ItemPlaybackPosition)Next(s => apiClient.performRequest(new ItemPlaybackPositionGetRequest(url, s, s)));
			Assert.Equal(42000, position.getPosition());
			Assert.Equal(120000, position.getDuration());
			// The item whose position was just stored is first in the recently played list.
			Assert.Equal("The Garden Hour, episode 2", Names(Load("quadazo:recent"))[0]);
		}
	}
}
