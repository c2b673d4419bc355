/*
 * MyWebBrowser is the embedded browser control. It can put keyboard focus on its HTML pane, and F7
 * posts WM_USER+1 to another application's window found by class name. Other keys are offered
 * first to the parent form's ProcessBrowserCmdKey. WebForm hosts that control maximized and
 * navigates to an internal link with the API client's extra request headers. Navigations the
 * content loader does not treat as internal go to the system browser. It also keeps the form's
 * title in step with the page, refocuses the browser after loads and activation, and closes the
 * form when the page closes its window.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AxSHDocVw;
using com.quadazo.apptoolkit.shared.content;
using Uri = System.Uri;

namespace AlraTec {
	internal sealed class MyWebBrowser : AxSHDocVw.AxWebBrowser {
		const int WM_USER = 1024;

		[DllImport("user32.dll", SetLastError = true)]
		extern static IntPtr FindWindow(string lpszClass, string lpszWindow);

		[DllImport("user32.dll", SetLastError = true)]
		extern static IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

		[DllImport("user32.dll")]
		extern static int PostMessage(IntPtr hwnd, int msg, int wParam, int lParam);

		[DllImport("user32.dll", SetLastError = true)]
		extern static IntPtr SetFocus(IntPtr hwnd);

		public void FocusBrowser() {
			// The HTML pane is nested as Shell DocObject View, then Internet Explorer_Server; if
			// either child is missing, only the document focus below is attempted.
			var handle = FindWindowEx(Handle, IntPtr.Zero, "Shell DocObject View", null);
			if (handle != IntPtr.Zero) {
				handle = FindWindowEx(handle, IntPtr.Zero, "Internet Explorer_Server", null);
				if (handle != IntPtr.Zero) {
					SetFocus(handle);
				}
			}

			// Document is null until a page has been loaded.
			var document = (MSHTML.IHTMLDocument4) Document;
			if (document == null) {
				return;
			}
			document.focus();
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			if (keyData == Keys.F7) {
				var form = FindWindow("Quadazo:SAMNDesktopForm", null);
				if (form != IntPtr.Zero) {
					// Granting foreground rights first lets the target window bring itself forward
					// when it handles the message.
					Program.AllowSetForegroundWindowByTargetAppWindow(form);
					PostMessage(form, WM_USER + 1, 0, 0);
				}
				// F7 is consumed even when no such window exists.
				return true;
			} else {
				// The cast requires the browser's parent to be a BaseWebForm.
				var baseWebForm = (BaseWebForm) Parent;
				if (baseWebForm.ProcessBrowserCmdKey(keyData)) {
					return true;
				}
				// Escape and others should still be handled by the specific window
				return base.ProcessCmdKey(ref msg, keyData);
			}
		}
	}

	internal class WebForm : BaseWebForm {
		public MyWebBrowser Browser { get; private set; }

		public WebForm() {
			WindowState = FormWindowState.Maximized;
			Browser = new MyWebBrowser() {
				Dock = DockStyle.Fill,
			};
			((System.ComponentModel.ISupportInitialize) Browser).BeginInit();
			Browser.BeforeNavigate2 += Browser_BeforeNavigate2;
			Browser.NavigateComplete2 += Browser_NavigateComplete2;
			Browser.TitleChange += Browser_TitleChange;
			Browser.DocumentComplete += Browser_DocumentComplete;
			Browser.NewWindow3 += Browser_NewWindow3;
			Browser.WindowClosing += Browser_WindowClosing;
			Controls.Add(Browser);
			((System.ComponentModel.ISupportInitialize) Browser).EndInit();
			Activated += Form_Activated;
		}

		public WebForm(ContentLoader.InternalWebLink link)
			: this() {
			Text = link.getName();
			var url = link.getUrl();
			// build the extra headers
			string headers = null;
			var extraHeaders = Program.ApiClient.getExtraRequestHeaders();
			// The entries are joined as "Name: value" lines separated by CRLF, with no trailing
			// CRLF. For example, two entries A=1 and B=2 give "A: 1\r\nB: 2". A null or empty map
			// leaves headers null.
			if (extraHeaders != null && extraHeaders.size() > 0) {
				var headersBuilder = new StringBuilder();
				var first = true;
				var iterator = extraHeaders.entrySet().iterator();
				while (iterator.hasNext()) {
					var entry = (java.util.Map.Entry) iterator.next();
					var name = (string) entry.getKey();
					var value = (string) entry.getValue();
					if (first) {
						first = false;
					} else {
						headersBuilder.Append("\r\n");
					}
					headersBuilder.Append(name);
					headersBuilder.Append(": ");
					headersBuilder.Append(value);
				}
				headers = headersBuilder.ToString();
			}
			// The unused optional Navigate arguments are passed by reference as null.
			object flags = null;
			object targetFrameName = null;
			object postData = null;
			object headersObject = headers;
			Browser.Navigate(url, ref flags, ref targetFrameName, ref postData, ref headersObject);
		}

		void Browser_BeforeNavigate2(object sender, DWebBrowserEvents2_BeforeNavigate2Event e) {
			var url = (string) e.uRL;

			// always support about:blank; it's typically used to check when the browser is not loading a new document
			if (url == "about:blank") {
				e.cancel = false;
				return;
			}

			// The same internal-link test as for new windows: anything else is canceled and, if
			// its scheme is allowed, opened externally.
			if (!Program.ContentLoader.isInternalWebLink(url)) {
				// open it in their default browser instead of here
				e.cancel = true;
				if (IsShellSafeUrl(url)) {
					StartInSystemBrowser(url);
				}
				return;
			}

			// only start the working sound for non-blank pages that we allow to open here
			WorkingSound.Start();
		}

		void Browser_NavigateComplete2(object sender, DWebBrowserEvents2_NavigateComplete2Event e) {
			// Every completed navigation stops the sound, including about:blank and frame loads.
			WorkingSound.Stop();
		}

		void Browser_TitleChange(object sender, DWebBrowserEvents2_TitleChangeEvent e) {
			// Focusing is deferred and only happens if this form is still the active one when the
			// posted call runs.
			SynchronizationContext.Current.Post(state => {
				if (Form.ActiveForm == this) {
					Browser.FocusBrowser();
				}
			}, null);
			var webUrl = Browser.LocationURL;
			if (webUrl == "") {
				webUrl = null;
			}
			// only update the form title if valid text was given
			// When IE has nothing else to work with, it just uses the URL for the title
			if (webUrl != null) {
				int n = webUrl.IndexOf('#');
				if (n >= 0) {
					webUrl = webUrl.Substring(0, n);
				}
				if (e.text != null && e.text != "" && e.text != webUrl) {
					this.Text = e.text;
				}
			}
		}

		void Browser_DocumentComplete(object sender, DWebBrowserEvents2_DocumentCompleteEvent e) {
			SynchronizationContext.Current.Post(state => {
				// This is the same deferred, active-form-only refocus as after a title change.
				if (ActiveForm == this) {
					Browser.FocusBrowser();
				}
			}, null);
		}

		void Browser_WindowClosing(object sender, DWebBrowserEvents2_WindowClosingEvent e) {
			// Close the whole form instead of just the browser view.
			Close();
			// Canceling stops the control from tearing itself down, because Close above already
			// disposes the whole form.
			e.cancel = true;
		}

		void Form_Activated(object sender, EventArgs e) {
			// Activation moves focus back to the page, so keys go to the document.
			Browser.FocusBrowser();
		}
	}
}
