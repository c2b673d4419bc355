using System;
using System.Drawing;
using System.Windows.Forms;
using com.quadazo.apptoolkit.shared.content;

namespace AlraTec {
	/// <summary>
	/// Tells the user about downloads that end with no download window open, and ends a run that
	/// has no UI once the queue is empty.
	/// </summary>
	internal sealed class DownloadNotifier : DownloadManager.Listener, IDisposable {
		NotifyIcon notifyIcon = new NotifyIcon { Icon = SystemIcons.Information, Text = "Zenrolio" };

		public void onDownloadFailed(ContentDownload download) {
			Notify(download, "The download of {0} failed.");
		}

		public void onDownloadComplete(ContentDownload download) {
			Notify(download, "The download of {0} has finished.");
		}

		void Notify(ContentDownload download, string format) {
			// An open DownloadForm tells the user itself.
			if (!Program.DownloadForms.ContainsKey(download)) {
				notifyIcon.Visible = true;
				notifyIcon.ShowBalloonTip(10000, "Zenrolio", string.Format(format, download.getLink().getName()), ToolTipIcon.Info);
			}
			if (Program.MainForm == null && Program.DownloadManager.getQueueSize() == 0)
				Application.ExitThread();
		}

		public void Dispose() {
			notifyIcon.Dispose();
		}
	}
}
