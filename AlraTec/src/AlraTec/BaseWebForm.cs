/*
 * Hosts the shared behavior of the app's browser windows. Escape closes the form. A request from
 * the embedded browser to open a new window becomes a fresh WebForm when the content loader treats
 * the URL as internal. Any other URL is canceled here and handed to the system browser, but only
 * for http, https or mailto addresses.
 */
using Uri = System.Uri;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using AxSHDocVw;

namespace AlraTec {
	internal class BaseWebForm : Form {
		public virtual bool ProcessBrowserCmdKey(Keys keyData) {
			if (keyData == Keys.Escape) {
				// Close is posted rather than called directly, so it runs after the current key
				// message has finished being handled.
				SynchronizationContext.Current.Post(state => {
					Close();
				}, null);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Relative or unparsable strings fail here, and so do absolute URLs of any other scheme.
		/// </summary>
		protected static bool IsShellSafeUrl(string url) {
			Uri parsed;
			if (!Uri.TryCreate(url, System.UriKind.Absolute, out parsed)) {
				return false;
			}
			return parsed.Scheme == Uri.UriSchemeHttp || parsed.Scheme == Uri.UriSchemeHttps || parsed.Scheme == Uri.UriSchemeMailto;
		}

		// Mono's shell execute finds xdg-open but never starts it, so off Windows xdg-open is started by name.
		internal static void StartInSystemBrowser(string url) {
			// The URL is wrapped in quotes so xdg-open receives it as a single argument even if it
			// contains spaces.
			Process.Start(System.Environment.OSVersion.Platform == System.PlatformID.Win32NT ? new ProcessStartInfo(url) { UseShellExecute = true } : new ProcessStartInfo("xdg-open", "\"" + url + "\""));
		}

		protected void Browser_NewWindow3(object sender, DWebBrowserEvents2_NewWindow3Event e) {
			var url = (string) e.bstrUrl;
			var uri = new Uri(url);
			if (!Program.ContentLoader.isInternalWebLink(url)) {
				// open it in their default browser instead of here
				e.cancel = true;
				if (IsShellSafeUrl(url)) {
					StartInSystemBrowser(url);
				}
				return;
			}

			WorkingSound.Start();
			e.cancel = false;
			var form = new WebForm();
			// Handing the new form's browser object back through ppDisp makes the new window's
			// page load inside that form instead of a separate browser.
			e.ppDisp = form.Browser.Application;
			form.Show();
		}
	}
}
