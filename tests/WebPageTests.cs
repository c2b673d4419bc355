/*
 * Tests how the running program handles web links, sharing ProgramFixture with ProgramTests. Each
 * test gets a fresh empty log file through the environment variable, and Launched reads back the
 * URLs handed to the system browser. The constructor also marks the fixture's root as an internal
 * prefix, so served pages open inside the program. Tests that need a session log in and always log
 * out in a finally block, so the next test in the collection starts logged out.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AlraTec;
using com.quadazo.apptoolkit.shared.content;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Web pages as Program.Main joins them. The system's browser is stubs/browser/xdg-open, which run-tests.sh puts
	/// first on PATH; it logs each URL to $ZENROLIO_BROWSER_LOG. Logging in uses the service stand-in.
	/// </summary>
	[Collection("Program")]
	public class WebPageTests : IDisposable
	{
		readonly ProgramFixture f;
		/// <summary>
		/// GetTempFileName creates the file empty, so Launched reads no lines until something is
		/// launched.
		/// </summary>
		readonly string browserLog = Path.GetTempFileName();

		public WebPageTests(ProgramFixture fixture)
		{
			f = fixture;
			Environment.SetEnvironmentVariable("ZENROLIO_BROWSER_LOG", browserLog);
			Program.ContentLoader.addInternalWebLinkUrlPrefix(f.Root);
		}

		public void Dispose()
		{
			File.Delete(browserLog);
		}

		string[] Launched()
		{
			return File.ReadAllLines(browserLog);
		}

		static WebForm Web()
		{
			// The most recently opened web form, or null if none is open.
			return Application.OpenForms.OfType<WebForm>().LastOrDefault();
		}

		static string[] Names(ListForm form)
		{
			return form.Controls.OfType<ListFormListView>().Single().Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
		}

		void Activate(ListForm form, int index)
		{
			f.Ui(() => {
				var view = form.Controls.OfType<ListFormListView>().Single();
				view.SelectedIndices.Clear();
				view.SelectedIndices.Add(index);
				form.ProcessKey(Keys.Return);
			});
		}

		void LogIn()
		{
			// Both handlers ignore the outcome; WaitFor then polls until the client reports a
			// session.
			f.Ui(() => Program.ApiClient.logIn("alice", "wonderland", new ResponseHandlerAdapter(r => { }), new ErrorResponseHandlerAdapter(e => { })));
			f.WaitFor(() => Program.ApiClient.isLoggedIn(), "the login");
		}

		void LogOut()
		{
			f.Ui(((com.quadazo.apptoolkit.shared.webapi.OAuthCapableApiClient)Program.ApiClient).logOut);
		}

		[Fact]
		public void InternalPageOpensInAWebFormWithTheClientsHeadersAndEscapeClosesIt()
		{
			f.Pages["guide.html"] = "<html><head><title>The Guide</title></head></html>";
			var list = f.Open(f.Serve("web", "Web", "", "Guide|x|,\"body_url\":\"" + f.Root + "guide.html\""));
			LogIn();
			try {
				Activate(list, 0);
				f.WaitFor(() => Web() != null && Web().Text == "The Guide", "the page's title");
				var headers = f.Headers["/guide.html"];
				// The bearer token sent with the page equals the stored contents of auth.json.
				Assert.Equal("Bearer " + File.ReadAllText(Path.Combine(Program.LocalApplicationDirectoryPath, "auth.json")), headers["Authorization"]);
				Assert.Matches("^Zenrolio-Windows/[0-9.]+ Windows$", headers["User-Agent"]);
				var web = f.Ui(() => Web());
				f.Ui(() => web.ProcessBrowserCmdKey(Keys.Escape));
				f.WaitFor(() => web.IsDisposed, "the page to close");
			} finally {
				LogOut();
			}
			f.Ui(list.Close);
		}

		[Fact]
		public void OutsideLinksAreAddedToWebsiteHistoryAndOnlyHttpHttpsAndMailtoAreLaunched()
		{
			// The fragment marks the link as external even though it lies under the internal root.
			string station = "https://secure.example/station.html", forced = f.Root + "x#disposition=external";
			Func<string, string, string> item = (name, url) => "{\"name\":\"" + name + "\",\"url\":\"" + url + "\",\"type\":\"web_link\"}";
			f.Pages["out"] = "{\"name\":\"Out\",\"items\":[" + item("Station", station) + "," + item("Archive", "ftp://secure.example/archive/") + "," + item("Forced", forced) + "]}";
			var list = f.Open(f.Root + "out");
			LogIn();
			try {
				for (int i = 0; i < 3; i++)
					Activate(list, i);
				f.WaitFor(() => Launched().Length == 2, "the system browser");
				// The ftp link was not launched, leaving only the forced and https links.
				Assert.Equal(new[] { forced, station }, Launched().OrderBy(url => url));
				f.Ui(() => list.LoadItem(new Link("", "https://secure.service.example/history/")));
				f.WaitFor(() => list.Text == "Website History", "the website history");
				// All three activated links were recorded in the history, the ftp one included.
				Assert.Equal(new[] { "Archive", "Forced", "Station" }, f.Ui(() => Names(list)).Take(3).OrderBy(name => name));
			} finally {
				LogOut();
			}
			f.Ui(list.Close);
		}

		[Fact]
		public void NavigationInAWebFormToAnOutsideUrlIsCancelledAndHandedOnWhenSafe()
		{
			var form = f.Ui(() => new WebForm());
			foreach (var url in new[] { "ftp://secure.example/a", "file:///etc/passwd", "javascript:alert(1)", "mailto:help@secure.example", "https://secure.example/b" }) {
				object none = null, flags = null, frame = null, post = null;
				f.Ui(() => form.Browser.Navigate(url, ref flags, ref frame, ref post, ref none));
			}
			f.WaitFor(() => Launched().Length == 2, "the system browser");
			// Of the five URLs, only mailto and https were handed on.
			Assert.Equal(new[] { "https://secure.example/b", "mailto:help@secure.example" }, Launched().OrderBy(url => url));
			f.Ui(form.Dispose);
		}

		[Fact]
		public void CustomizingTheNetworkHomeHandsItsPageOnAndReloadsTheHomeListWhenClosed()
		{
			var home = f.Open(f.Serve("home", "Home", ",\"type\":\"home\"", "One|x"));
			f.Ui(Program.CustomizeNetworkHome);
			var form = f.Ui(() => Web());
			Assert.Equal("Personalize Your SAMNet Home Page", f.Ui(() => form.Text));
			// The customizing page is also launched in the system browser.
			f.WaitFor(() => Launched().Contains("https://secure.example/home.html?customizing=1"), "the customizing page");
			// Changes the served home list before closing, so the reload can be seen.
			f.Serve("home", "Home", ",\"type\":\"home\"", "Two|x");
			f.Ui(form.Close);
			f.WaitFor(() => Names(home)[0] == "Two", "the reload");
			f.Ui(home.Close);
		}

		[Fact]
		public void NetworkHomeAsksForALoginWhenLoggedOut()
		{
			f.Ui(() => Program.MainForm.LoadItem(new Link("", "https://member.content.example/home.html")));
			f.WaitFor(() => Application.OpenForms.OfType<LoginForm>().Any(), "the login form");
			f.Ui(() => Application.OpenForms.OfType<LoginForm>().Single().Close());
		}

		[Theory]
		[InlineData("https://member.content.example/community.html", true)]
		[InlineData("http://static.content.example", true)]
		[InlineData("http://localhost:7668/page.html", true)]
		[InlineData("https://member.content.example/community.html#disposition=external", false)]
		[InlineData("https://member.content.example.other/", false)]
		[InlineData("https://secure.example/station.html", false)]
		public void InternalWebLinksAreThoseUnderTheContentPrefixes(string url, bool isInternal)
		{
			// A disposition=external fragment or a host that only begins with a content host makes
			// a URL external.
			Assert.Equal(isInternal, Program.ContentLoader.isInternalWebLink(url));
		}
	}
}
