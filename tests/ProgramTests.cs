/*
 * Drives the running application from the test thread. ProgramFixture starts the program's entry
 * point on an STA thread and serves JSON link lists from an HttpListener on a free local port,
 * recording each request's path, headers and body. Tests register pages with Serve, open a
 * ListForm with Open, and touch controls only through Ui, which marshals each call onto the UI
 * thread with Control.Invoke. WaitFor polls a condition on that thread until it holds, and Reply
 * answers a modal message box. Every test class shares this one fixture, so each test closes the
 * windows it opens.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AlraTec;
using com.quadazo.apptoolkit.shared.content;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Runs Program.Main once on its own UI thread (its root list comes from the service stand-in) and serves the
	/// tests' own lists from a local HttpListener.
	/// </summary>
	public sealed class ProgramFixture : IDisposable
	{
		/// <summary>
		/// Listens on Root only; answers come from the dictionaries below, which tests may change
		/// at any time from their own thread.
		/// </summary>
		readonly HttpListener server = new HttpListener();
		/// <summary>
		/// Keyed by path without the leading slash, such as "a" for "/a", while Bodies and Headers
		/// use the full absolute path with the slash.
		/// </summary>
		public readonly ConcurrentDictionary<string, string> Pages = new ConcurrentDictionary<string, string>();
		/// <summary>Bodies answered with 403, as the service answers a detour or an API error.</summary>
		public readonly ConcurrentDictionary<string, string> Errors = new ConcurrentDictionary<string, string>();
		/// <summary>
		/// Holds path and query in arrival order, so tests can check the exact query string a
		/// search sent.
		/// </summary>
		public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
		/// <summary>The last body sent to each path.</summary>
		public readonly ConcurrentDictionary<string, string> Bodies = new ConcurrentDictionary<string, string>();
		/// <summary>Content types of pages that are not JSON lists.</summary>
		public readonly ConcurrentDictionary<string, string> Types = new ConcurrentDictionary<string, string>();
		/// <summary>
		/// Only the headers of the latest request to each path are kept.
		/// </summary>
		public readonly ConcurrentDictionary<string, System.Collections.Specialized.NameValueCollection> Headers = new ConcurrentDictionary<string, System.Collections.Specialized.NameValueCollection>();
		public readonly string Root;
		/// <summary>
		/// A fresh directory per fixture, deleted recursively in Dispose.
		/// </summary>
		readonly string profile = Path.Combine(Path.GetTempPath(), "alratec-tests-" + Guid.NewGuid());
		/// <summary>
		/// The main form, captured once the program shows it; Ui and Invoke both go through its
		/// handle.
		/// </summary>
		readonly Control ui;

		public ProgramFixture()
		{
			// Root always ends with a slash, so Serve can append a bare path to it.
			Root = "http://localhost:" + LocalPort.Free() + "/";
			server.Prefixes.Add(Root);
			server.Start();
			// Serves one request at a time on a background thread; once Dispose closes the
			// listener, GetContext throws and the loop ends silently.
			new Thread(() => { try { while (true) Answer(server.GetContext()); } catch (Exception) { } }) { IsBackground = true }.Start();
			Directory.CreateDirectory(profile);
			// Set before the entry point starts and before the cache is seeded under profile, so
			// both refer to the same temporary directory.
			Environment.SetEnvironmentVariable("ZENROLIO_APPDATA_DIR", profile);
			// Offline, the root list comes from the cache.
			new com.quadazo.apptoolkit.javaish.content.FilesystemLinkListStore(profile).put("https://member.content.example/content/api/iblink/", new LinkList("Zenrolio", Root, new java.util.ArrayList(), "sampler"));
			var main = new Thread(() => typeof(Program).Assembly.EntryPoint.Invoke(null, null)) { IsBackground = true };
			// Windows Forms needs a single-threaded apartment on the thread that runs its message
			// loop.
			main.SetApartmentState(ApartmentState.STA);
			main.Start();
			// Polls up to 600 × 50 ms, about 30 s, for a main form whose handle exists, since
			// Invoke needs a created handle.
			for (int i = 0; i < 600 && ((ui = Program.MainForm) == null || !ui.IsHandleCreated); i++)
				Thread.Sleep(50);
			Assert.True(ui != null && ui.IsHandleCreated, "the root list never showed");
		}

		/// <summary>
		/// Runs on the listener thread, so the shared collections it writes are all concurrent.
		/// </summary>
		void Answer(HttpListenerContext c)
		{
			Requests.Enqueue(c.Request.Url.PathAndQuery);
			Headers[c.Request.Url.AbsolutePath] = c.Request.Headers;
			if (c.Request.HasEntityBody)
				Bodies[c.Request.Url.AbsolutePath] = new StreamReader(c.Request.InputStream).ReadToEnd();
			string page;
			// Pages wins over Errors: "/locked" with only an Errors entry gets 403 and that body,
			// while a path in neither gets 404 with no body.
			c.Response.StatusCode = Pages.TryGetValue(c.Request.Url.AbsolutePath.Substring(1), out page) ? 200 : Errors.TryGetValue(c.Request.Url.AbsolutePath.Substring(1), out page) ? 403 : 404;
			// Defaults to JSON, since most pages are link lists; Types overrides it, as for the
			// plain-text login refusal.
			c.Response.ContentType = Types.TryGetValue(c.Request.Url.AbsolutePath.Substring(1), out var type) ? type : "application/json";
			// page is null when neither dictionary had the path, which gives an empty body.
			var body = Encoding.UTF8.GetBytes(page ?? "");
			c.Response.OutputStream.Write(body, 0, body.Length);
			c.Response.Close();
		}

		public void Dispose()
		{
			// Program.Main ends as after its last window, disposing on its own thread what it made (the download notifier's tray icon).
			if (!ui.IsDisposed)
			{
				// Captures the UI thread itself so it can be joined after its message loop ends.
				var main = Ui(() => Thread.CurrentThread);
				// Ends the message loop on the UI thread, letting the entry point return there.
				Ui(Application.ExitThread);
				// Waits at most 10 s so a hung shutdown cannot block the test run forever.
				main.Join(10000);
			}
			server.Close();
			Directory.Delete(profile, true);
		}

		/// <summary>A link-list page: its items are "name|path|extra json" strings.</summary>
		public string Serve(string path, string name, string extra, params string[] items)
		{
			// The extra text is spliced in right after the name, so it must start with a comma.
			// For example Serve("a", "Shelf", "", "One|x") stores
			// {"name":"Shelf","items":[{"name":"One","url":"<Root>x"}]} under "a" and returns Root
			// + "a". Calling it again with the same path replaces the page, which is how the
			// reload tests change a list.
			Pages[path] = "{\"name\":\"" + name + "\"" + extra + ",\"items\":[" + string.Join(",", items.Select(item => {
				var parts = item.Split('|');
				return "{\"name\":\"" + parts[0] + "\",\"url\":\"" + Root + parts[1] + "\"" + (parts.Length > 2 ? parts[2] : "") + "}";
			})) + "]}";
			return Root + path;
		}

		public T Ui<T>(Func<T> f)
		{
			// Invoke blocks until the delegate has run on the UI thread, and an exception thrown
			// there is rethrown here.
			return (T)ui.Invoke(f);
		}

		public void Ui(Action a)
		{
			ui.Invoke(a);
		}

		/// <summary>A list window of its own, showing the list at url once loaded.</summary>
		internal ListForm Open(string url)
		{
			// A new window starts on an empty list titled "Start", so a changed title shows that
			// the requested list has arrived.
			var form = Ui(() => {
				var list = new ListForm(new LinkList("Start", Root, new java.util.ArrayList()));
				list.Show();
				list.LoadItem(new Link("", url));
				return list;
			});
			WaitFor(() => form.Text != "Start", "the list to load");
			return form;
		}

		public void WaitFor(Func<bool> condition, string what)
		{
			// Gives 200 tries 50 ms apart, about 10 s, and evaluates the condition on the UI
			// thread so it may read controls.
			for (int i = 0; i < 200; i++) {
				if (Ui(condition))
					return;
				Thread.Sleep(50);
			}
			// Fails the test rather than returning, so callers may assume the condition holds
			// afterwards.
			Assert.True(false, "timed out waiting for " + what);
		}

		/// <summary>Waits for a message box, answers it with the button and returns its text (Mono keeps it in a private field).</summary>
		public string Reply(string button)
		{
			// A message box is recognised by its form type being nested in MessageBox;
			// SingleOrDefault throws if two boxes are open at once.
			Func<Form> box = () => Application.OpenForms.Cast<Form>().SingleOrDefault(x => x.GetType().DeclaringType == typeof(MessageBox));
			WaitFor(() => box() != null, "a message box");
			return Ui(() => {
				var form = box();
				// Matches by Contains, so a button whose text includes the word is enough.
				form.Controls.OfType<Button>().Single(b => b.Text.Contains(button)).PerformClick();
				// The text is read by reflection from a private field of the box's form, so this
				// depends on that field's name.
				return (string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
			});
		}
	}

	/// <summary>Program.Main runs once per process, so every test class that needs it shares this collection.</summary>
	[CollectionDefinition("Program")]
	public class ProgramCollection : ICollectionFixture<ProgramFixture>
	{
	}

	/// <summary>
	/// Sharing the "Program" collection gives this class the single fixture, and xUnit runs tests
	/// in one collection one after another, so they never act on the UI at the same time.
	/// </summary>
	[Collection("Program")]
	public class ProgramTests
	{
		readonly ProgramFixture f;

		public ProgramTests(ProgramFixture fixture)
		{
			f = fixture;
		}

		/// <summary>
		/// Used only to find the window the running program registered by name.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		static extern IntPtr FindWindowEx(IntPtr parent, IntPtr after, string className, string windowName);

		static ListView List(ListForm form)
		{
			// Single throws if the form holds no list view or more than one.
			return form.Controls.OfType<ListFormListView>().Single();
		}

		static string[] Names(ListForm form)
		{
			return List(form).Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
		}

		static IEnumerable<Control> All(Control control)
		{
			// Flattens the control tree depth first, each parent before its children, so nested
			// buttons and boxes can be found.
			return control.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(All(child)));
		}

		/// <summary>
		/// Clearing first leaves exactly one selected index, the one later read back.
		/// </summary>
		static void Select(ListForm form, int index)
		{
			List(form).SelectedIndices.Clear();
			List(form).SelectedIndices.Add(index);
		}

		[Fact]
		public void BackReturnsToTheListWithItsSelection()
		{
			// Only "Two" points at path "b", so activating index 1 drills into the "Inner" list.
			var url = f.Serve("a", "Shelf", "", "One|x", "Two|b", "Three|x");
			f.Serve("b", "Inner", "", "Deep|x");
			var form = f.Open(url);
			f.Ui(() => {
				Select(form, 1);
				form.ProcessKey(Keys.Return);
			});
			f.WaitFor(() => form.Text == "Inner", "the drill down");
			Assert.Equal(new[] { "Deep" }, f.Ui(() => Names(form)));
			f.Ui(() => form.ProcessKey(Keys.Back));
			Assert.Equal(new[] { "One", "Two", "Three" }, f.Ui(() => Names(form)));
			Assert.Equal("Shelf", f.Ui(() => form.Text));
			// Going back restores both the items and the selection at index 1.
			Assert.Equal(1, f.Ui(() => List(form).SelectedIndices[0]));
			f.Ui(form.Close);
		}

		[Fact]
		public void PagingAppendsTheNextPageAndReloadKeepsIt()
		{
			// The next_page_url makes the list show a third row, "More items", after its two
			// items.
			var url = f.Serve("p1", "Paged", ",\"next_page_url\":\"" + f.Root + "p2\"", "One|x", "Two|x");
			f.Serve("p2", "Paged", "", "Three|x");
			var form = f.Open(url);
			Assert.Equal(new[] { "One", "Two", "More items" }, f.Ui(() => Names(form)));
			f.Ui(() => {
				Select(form, 2);
				form.ProcessKey(Keys.Return);
			});
			// Activating "More items" replaces that row with the next page's item, giving three
			// rows with "Three" last.
			f.WaitFor(() => Names(form).Length == 3 && Names(form)[2] == "Three", "the second page");
			Assert.Equal(2, f.Ui(() => List(form).SelectedIndices[0]));
			// p1 now has a changed first item but still links to p2, so the reload must refetch
			// both pages.
			f.Serve("p1", "Paged", ",\"next_page_url\":\"" + f.Root + "p2\"", "One again|x", "Two|x");
			f.Ui(() => form.ProcessKey(Keys.F5));
			f.WaitFor(() => Names(form)[0] == "One again", "the reload");
			// The second page's item is still there after the reload.
			Assert.Equal(new[] { "One again", "Two", "Three" }, f.Ui(() => Names(form)));
			f.Ui(form.Close);
		}

		[Fact]
		public void LeftAndRightKeysMoveOneItemAcrossColumnsAndStopAtTheFirst()
		{
			var form = f.Open(f.Serve("columns", "Columns", "", Enumerable.Range(0, 100).Select(i => "Item " + i + "|x").ToArray()));
			Func<Keys, int> press = key => f.Ui(() => {
				// Feeds a key-down message through the list's own preprocessing instead of real
				// input, then reads where the selection moved.
				var msg = Message.Create(List(form).Handle, 0x100, (IntPtr)(int)key, IntPtr.Zero);
				List(form).PreProcessControlMessage(ref msg);
				return List(form).SelectedIndices[0];
			});
			f.Ui(() => Select(form, 0));
			// From index 0, Right goes to 1, Left back to 0, and a second Left stays at 0.
			Assert.Equal(new[] { 1, 0, 0 }, new[] { press(Keys.Right), press(Keys.Left), press(Keys.Left) });
			f.Ui(form.Close);
		}

		[Fact]
		public void SearchBoxSearchesTheChosenScope()
		{
			// The list offers its own keyword_search_url plus a second scope, the "Books" item
			// typed as a search that points at "books".
			var url = f.Serve("s", "Catalog", ",\"keyword_search_url\":\"" + f.Root + "find\"", "Alpha|x", "Books|books|,\"type\":\"search\"");
			f.Serve("find", "Found", "", "Result|x");
			f.Serve("books", "Book results", "", "Book|x");
			var form = f.Open(url);
			var box = f.Ui(() => form.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<ListFormSearchBox>().Single());
			var scopes = f.Ui(() => form.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<ComboBox>().Single());
			Assert.True(f.Ui(() => form.IsInstantSearchEnabled));
			// "al be" is sent with its space as a plus, in both keywords and search_text.
			f.Ui(() => box.Text = "al be");
			f.WaitFor(() => Names(form).SequenceEqual(new[] { "Result" }), "the instant results");
			Assert.Contains("/find?keywords=al+be&search_text=al+be&instant=true", f.Requests);
			f.Ui(form.CancelSearch);
			Assert.Equal(new[] { "Alpha", "Books" }, f.Ui(() => Names(form)));
			f.Ui(() => {
				// Index 1 picks the Books scope, where instant search is off, so results wait for
				// an explicit search.
				scopes.SelectedIndex = 1;
				box.Text = "cat";
			});
			Assert.False(f.Ui(() => form.IsInstantSearchEnabled));
			f.Ui(form.LoadNonInstantSearch);
			f.WaitFor(() => form.Text == "Book results", "the search results");
			Assert.Contains("/books?keywords=cat&search_text=cat", f.Requests);
			f.Ui(form.Close);
		}

		[Fact]
		public void UrlForwardedToTheGuardWindowOpensInTheMainWindow()
		{
			var url = f.Serve("fwd", "Forwarded", "", "Item|x");
			// A parent of -3 makes FindWindowEx search the message-only windows, where the guard
			// is found by its window name.
			var guard = FindWindowEx(new IntPtr(-3), IntPtr.Zero, null, "ZenrolioSingleInstanceGuard");
			Assert.NotEqual(IntPtr.Zero, guard);
			CopyData.Send(guard, 0, url, 1000, false);
			f.WaitFor(() => Program.MainForm.Text == "Forwarded", "the forwarded list");
			f.Ui(() => Program.MainForm.ProcessKey(Keys.Back));
			// Going back from the forwarded list shows that it was pushed onto the main window's
			// history.
			Assert.NotEqual("Forwarded", f.Ui(() => Program.MainForm.Text));
		}

		[Fact]
		public void DelayedCallRunsAfterItsCallerUnlessCanceled()
		{
			// Written only on the UI thread: both callbacks and the Ui calls run there.
			var log = new List<string>();
			f.Ui(() => {
				var scheduler = new WindowsFormsDelayedCallScheduler();
				scheduler.callAfterDelay(0, new ActionAdapter(() => log.Add("run")));
				scheduler.callAfterDelay(0, new ActionAdapter(() => log.Add("canceled"))).cancel();
				// Added before the scheduled calls can run, so it comes first if a zero delay
				// still defers them until the caller returns.
				log.Add("returned");
			});
			f.WaitFor(() => log.Count > 1, "the delayed call");
			// Leaves time for the canceled call to show up wrongly before the log is checked.
			Thread.Sleep(200);
			Assert.Equal(new[] { "returned", "run" }, f.Ui(() => log.ToArray()));
		}

		[Fact]
		public void PlaylistOpensThePlayerWhichPlaysAndPauses()
		{
			// 64000 spaces are served at c1.mp3 so the player gets an answer when it requests the
			// recording.
			f.Pages["c1.mp3"] = new string(' ', 64000);
			var url = f.Serve("book", "Book", "", "Chapter 1|c1|,\"recording_url\":\"" + f.Root + "c1.mp3\"");
			var form = f.Open(url);
			f.Ui(() => form.ProcessKey(Keys.Return));
			f.WaitFor(() => Program.PlayerForm != null && Program.PlayerForm.Text == "Chapter 1", "the player");
			var player = f.Ui(() => Program.PlayerForm);
			// Nothing is playing yet, so pausing is not possible.
			Assert.False(f.Ui(() => player.CanPause));
			f.Ui(() => player.ProcessKey(Keys.Control | Keys.Space));
			f.WaitFor(() => player.CanPause, "playback");
			f.WaitFor(() => f.Requests.Contains("/c1.mp3"), "the media request");
			f.Ui(() => player.ProcessKey(Keys.Control | Keys.Space));
			Assert.False(f.Ui(() => player.CanPause));
			f.Ui(player.Close);
			// Closing the player clears Program.PlayerForm.
			Assert.Null(f.Ui(() => Program.PlayerForm));
			f.Ui(form.Close);
		}

		[Fact]
		public void CtrlSpaceLetGoCtrlFirstTogglesOnceAndSpaceAloneClicksTheFocusedButton()
		{
			f.Pages["c2.mp3"] = new string(' ', 64000);
			var form = f.Open(f.Serve("tape", "Tape", "", "Side A|c2|,\"recording_url\":\"" + f.Root + "c2.mp3\""));
			f.Ui(() => form.ProcessKey(Keys.Return));
			f.WaitFor(() => Program.PlayerForm != null && Program.PlayerForm.Text == "Side A", "the player");
			var player = f.Ui(() => Program.PlayerForm);
			// The focused button's handle, which receives the keys below.
			var play = f.Ui(() => All(player).OfType<PlayerButton>().Single(b => b.Focused).Handle);
			// The framework hands the Ctrl+Space key-down to the focused button's ProcessCmdKey; Space is let go last.
			f.Ui(() => {
				var down = Message.Create(play, 0x100, (IntPtr)Keys.Space, IntPtr.Zero);
				// Calls the protected ProcessCmdKey by reflection with the key-down message and
				// Ctrl+Space as the key data, as the framework would.
				return typeof(Control).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Control.FromHandle(play), new object[] { down, Keys.Control | Keys.Space });
			});
			// Posted, not sent, so the key-up arrives through the UI thread's message queue like
			// real input.
			User32.PostMessage(play, 0x101, (int)Keys.Space, 0);
			f.WaitFor(() => player.CanPause, "playback");
			Thread.Sleep(500);
			// Still playing after half a second, so letting go of Space did not toggle a second
			// time.
			Assert.True(f.Ui(() => player.CanPause));
			// Space alone, down then up, clicks the focused play button, which pauses.
			User32.PostMessage(play, 0x100, (int)Keys.Space, 0);
			User32.PostMessage(play, 0x101, (int)Keys.Space, 0);
			f.WaitFor(() => !player.CanPause, "the pause");
			f.Ui(player.Close);
			f.Ui(form.Close);
		}

		[Fact]
		public void LoginDialogWaitsForBothBoxesAndShowsTheServicesRefusal()
		{
			// A 403 with plain text is what leads the list to ask for a login here.
			f.Errors["locked"] = "Please sign in.";
			f.Types["locked"] = "text/plain";
			var form = f.Ui(() => {
				var list = new ListForm(new LinkList("Start", f.Root, new java.util.ArrayList()));
				list.Show();
				list.LoadItem(new Link("", f.Root + "locked"));
				return list;
			});
			f.WaitFor(() => Application.OpenForms.OfType<LoginForm>().Any(), "the login form");
			var login = f.Ui(() => Application.OpenForms.OfType<LoginForm>().Single());
			var boxes = f.Ui(() => All(login).OfType<TextBox>().ToArray());
			var button = f.Ui(() => All(login).OfType<Button>().Single(b => b.Text == "Log In"));
			f.Ui(() => boxes[0].Text = "alice");
			// With only the user name filled in, the button stays disabled.
			Assert.False(f.Ui(() => button.Enabled));
			f.Ui(() => boxes[1].Text = "not-the-password");
			f.Ui(button.PerformClick);
			// The refusal text comes back in a message box, which Reply answers with OK.
			Assert.Equal("The username or password is incorrect.", f.Reply("OK"));
			Assert.False(f.Ui(() => Program.ApiClient.isLoggedIn()));
			f.Ui(login.Close);
			f.Ui(form.Close);
		}

		[Fact]
		public void EnterInAnEmptySearchBoxSendsNothing()
		{
			var form = f.Open(f.Serve("stacks", "Stacks", "", "Find|stacks-search|,\"type\":\"search\""));
			f.Serve("stacks-search", "Stack results", "", "Found|x");
			var box = f.Ui(() => All(form).OfType<ListFormSearchBox>().Single());
			Func<bool> enter = () => {
				var key = Message.Create(box.Handle, 0x100, (IntPtr)Keys.Return, IntPtr.Zero);
				return box.PreProcessMessage(ref key);
			};
			// Enter in an empty box is not handled, so no search is sent.
			Assert.False(f.Ui(enter));
			f.Ui(() => box.Text = "owl");
			Assert.True(f.Ui(enter));
			f.WaitFor(() => form.Text == "Stack results", "the search");
			// Exactly one request reached the search path, so the empty Enter sent nothing.
			Assert.Equal(new[] { "/stacks-search?keywords=owl&search_text=owl" }, f.Requests.Where(r => r.StartsWith("/stacks-search")));
			f.Ui(form.Close);
		}

		[Fact]
		public void SavedPositionBringsTheResumeOfferAndTheItemIsThenRecentlyPlayed()
		{
			// Saved just now at 3000 ms of a 7500 ms item; 3000 ms is under a minute, hence the
			// offer's wording below.
			f.Pages["talk-position"] = "{\"timestamp\":\"" + DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'+00:00'") + "\",\"position\":3000,\"duration\":7500}";
			var form = f.Open(f.Serve("talks", "Talks", "", "Talk|talk|,\"recording_url\":\"http://audio.content.example/tests/talk.mp3\",\"playback_position_url\":\"" + f.Root + "talk-position\""));
			f.Ui(() => form.ProcessKey(Keys.Return));
			f.WaitFor(() => Program.PlayerForm != null && Program.PlayerForm.Text == "Talk", "the player");
			var player = f.Ui(() => Program.PlayerForm);
			f.Ui(() => player.ProcessKey(Keys.Control | Keys.Space));
			f.WaitFor(() => Application.OpenForms.OfType<SimpleChoiceForm>().Any(), "the resume offer");
			var offer = f.Ui(() => Application.OpenForms.OfType<SimpleChoiceForm>().Single());
			Assert.StartsWith("You were less than 1 minute into this item.", f.Ui(() => All(offer).OfType<Label>().Single().Text));
			f.Ui(() => All(offer).OfType<Button>().Single(b => b.Text == "Resume where I left off").PerformClick());
			f.WaitFor(() => player.CanPause, "playback");
			// Plays for a second so the saved position moves past the resumed 3000 ms.
			Thread.Sleep(1000);
			f.Ui(player.Close);
			f.WaitFor(() => f.Bodies.ContainsKey("/talk-position"), "the position");
			// The position written back on close must lie between the resume point and the
			// duration.
			Assert.InRange(int.Parse(Regex.Match(f.Bodies["/talk-position"], "\"position\":(\\d+)").Groups[1].Value), 3000, 7500);
			f.Ui(() => form.ProcessKey(Keys.Alt | Keys.R));
			f.WaitFor(() => form.Text == "Recently Played", "recently played");
			Assert.Contains("Talk", f.Ui(() => Names(form)));
			f.Ui(form.Close);
		}

		[Fact]
		public void PresetKeyAddsToThePresetsListWhereDeleteRemovesIt()
		{
			var form = f.Open(f.Serve("keep", "Keep", "", "Keeper|keeper"));
			// Started first on another task because the key below opens a modal box, and the Ui
			// call does not return until that box is answered.
			var reply = Task.Run(() => f.Reply("OK"));
			f.Ui(() => {
				Select(form, 0);
				form.ProcessKey(Keys.Control | Keys.P);
			});
			Assert.Equal("Added to your presets.", reply.Result);
			f.Ui(() => form.ProcessKey(Keys.Alt | Keys.P));
			f.WaitFor(() => form.Text == "Presets", "the presets");
			Assert.Equal(new[] { "Keeper" }, f.Ui(() => Names(form)));
			f.Ui(() => {
				Select(form, 0);
				form.ProcessKey(Keys.Delete);
				// Back leaves the presets list and Alt+P reloads it, so the empty result shows the
				// deletion was kept.
				form.ProcessKey(Keys.Back);
				form.ProcessKey(Keys.Alt | Keys.P);
			});
			f.WaitFor(() => form.Text == "Presets", "the presets again");
			Assert.Empty(f.Ui(() => Names(form)));
			f.Ui(form.Close);
		}

		[Fact]
		public void DeleteSendsTheItemToTheListsDeleteUrl()
		{
			f.Pages["shelf-delete"] = "{}";
			var form = f.Open(f.Serve("shelf", "Shelf", ",\"item_delete_url\":\"" + f.Root + "shelf-delete\"", "One|one", "Two|two"));
			// No item is selected explicitly; the first row, "One", is the one deleted.
			f.Ui(() => form.ProcessKey(Keys.Delete));
			Assert.Equal(new[] { "Two" }, f.Ui(() => Names(form)));
			f.WaitFor(() => f.Bodies.ContainsKey("/shelf-delete"), "the delete");
			// The body carries the deleted item's URL in URL-encoded form.
			Assert.Contains(WebUtility.UrlEncode(f.Root + "one"), f.Bodies["/shelf-delete"]);
			f.Ui(form.Close);
		}

		[Fact]
		public void ClosingTheMainWindowAsksFirst()
		{
			var main = f.Ui(() => Program.MainForm);
			// Answered from another task, since Close waits on the modal question.
			var reply = Task.Run(() => f.Reply("No"));
			f.Ui(main.Close);
			Assert.Equal("Do you want to close Zenrolio now?", reply.Result);
			// Answering No keeps the same main form open and undisposed.
			Assert.Same(main, f.Ui(() => Program.MainForm));
			Assert.False(f.Ui(() => main.IsDisposed));
		}
	}
}
