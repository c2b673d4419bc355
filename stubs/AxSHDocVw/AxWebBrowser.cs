// Stand-in for AxSHDocVw, aximp's wrapper of Internet Explorer's WebBrowser control: raises IE's navigation events and requests the page; renders nothing.
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace AxSHDocVw
{
	public class AxWebBrowser : Control, ISupportInitialize
	{
		public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
		public event DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2;
		public event DWebBrowserEvents2_TitleChangeEventHandler TitleChange;
		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;
#pragma warning disable 67 // pages run no script here, so none opens a window or closes its own
		public event DWebBrowserEvents2_NewWindow3EventHandler NewWindow3;
		public event DWebBrowserEvents2_WindowClosingEventHandler WindowClosing;
#pragma warning restore 67

		public string LocationURL { get; private set; } = "";

		public object Application => this;

		// No document object exists, since nothing is rendered.
		public object Document => null;

		void ISupportInitialize.BeginInit()
		{
		}

		void ISupportInitialize.EndInit()
		{
		}

		/// <summary>
		/// Flags, TargetFrameName and PostData are ignored here, so this stub always makes a plain
		/// request. The WebBrowser control sends PostData as an HTTP POST and can load into a named
		/// frame.
		/// </summary>
		public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			var before = new DWebBrowserEvents2_BeforeNavigate2Event { uRL = URL };
			BeforeNavigate2?.Invoke(this, before);
			if (before.cancel)
				return;
			var context = SynchronizationContext.Current;
			var headers = (string)Headers;
			ThreadPool.QueueUserWorkItem(state => {
				// about: pages are not requested, and a file: URL is read without headers.
				var request = URL.StartsWith("about:") ? null : WebRequest.Create(URL);
				var http = request as HttpWebRequest;
				foreach (var line in http == null ? new string[0] : (headers ?? "").Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)) {
					var colon = line.IndexOf(':');
					var name = line.Substring(0, colon).Trim();
					var value = line.Substring(colon + 1).Trim();
					if (name.Equals("User-Agent", StringComparison.OrdinalIgnoreCase))
						http.UserAgent = value;
					else
						http.Headers.Add(name, value);
				}
				WebResponse response = null;
				try {
					response = request?.GetResponse();
				} catch (WebException e) {
					response = e.Response;
				}
				var url = response == null ? URL : response.ResponseUri.ToString();
				var page = "";
				if (response != null) {
					using (response)
					using (var reader = new StreamReader(response.GetResponseStream()))
						page = reader.ReadToEnd();
				}
				var title = Regex.Match(page, "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				// Like IE, the URL stands in for a missing title.
				var text = title.Success ? WebUtility.HtmlDecode(title.Groups[1].Value).Trim() : url;
				// This stub raises all three events together, only after the whole response has
				// been read. It raises them even for a failed request. The control raises
				// NavigateComplete2 as the document starts loading and reports failures through
				// NavigateError.
				context.Post(s => {
					LocationURL = url;
					NavigateComplete2?.Invoke(this, new DWebBrowserEvents2_NavigateComplete2Event { uRL = url });
					TitleChange?.Invoke(this, new DWebBrowserEvents2_TitleChangeEvent { text = text });
					DocumentComplete?.Invoke(this, new DWebBrowserEvents2_DocumentCompleteEvent { uRL = url });
				}, null);
			});
		}
	}

	public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object sender, DWebBrowserEvents2_BeforeNavigate2Event e);
	public delegate void DWebBrowserEvents2_NavigateComplete2EventHandler(object sender, DWebBrowserEvents2_NavigateComplete2Event e);
	public delegate void DWebBrowserEvents2_TitleChangeEventHandler(object sender, DWebBrowserEvents2_TitleChangeEvent e);
	public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);
	public delegate void DWebBrowserEvents2_NewWindow3EventHandler(object sender, DWebBrowserEvents2_NewWindow3Event e);
	public delegate void DWebBrowserEvents2_WindowClosingEventHandler(object sender, DWebBrowserEvents2_WindowClosingEvent e);

	public class DWebBrowserEvents2_BeforeNavigate2Event
	{
		public object uRL;
		public bool cancel;
	}

	public class DWebBrowserEvents2_NavigateComplete2Event
	{
		public object uRL;
	}

	public class DWebBrowserEvents2_TitleChangeEvent
	{
		public string text;
	}

	public class DWebBrowserEvents2_DocumentCompleteEvent
	{
		public object uRL;
	}

	public class DWebBrowserEvents2_NewWindow3Event
	{
		public object ppDisp;
		public bool cancel;
		public string bstrUrl;
	}

	public class DWebBrowserEvents2_WindowClosingEvent
	{
		public bool cancel;
	}
}
