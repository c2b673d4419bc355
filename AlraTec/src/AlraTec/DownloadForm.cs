/*
 * Shows a small progress window for one ContentDownload and keeps it registered in
 * Program.DownloadForms under that download, so opening a second window for the same download
 * closes the first without a notice. The download reports state changes through the adapter into
 * Download_StateChanged, which moves the bar or, on failure or completion, tells the user and
 * closes. The alertOnClose flag decides whether closing shows the notice that the download
 * continues in the background. Dispose detaches the listener and removes the registry entry only
 * if it still points at this form.
 */
using System;
using System.Windows.Forms;

using com.quadazo.apptoolkit.shared.content;


namespace AlraTec {
/// <summary>
/// Wraps a DownloadStateChangeHandler delegate so a plain method can serve as the download's
/// listener object.
/// </summary>
sealed class DownloadStateChangeHandlerAdapter : ContentDownload.OnStateChangeListener {

	private DownloadStateChangeHandler handler;

	public DownloadStateChangeHandlerAdapter(DownloadStateChangeHandler handler) {
		this.handler = handler;
	}

	public void onStateChange(ContentDownload download) {
		handler(download);
	}

}

class DownloadForm : Form {

	private ContentDownload download;
	private ContentDownload.OnStateChangeListener downloadStateChangeListener;
	private bool alertOnClose = true;

	private TableLayoutPanel mainPanel;
	private ProgressBar progressBar;
	private FlowLayoutPanel buttonPanel;
	private Button continueInBackgroundButton;
	private Button cancelButton;

	public DownloadForm(ContentDownload download) {
		this.download = download;
		// The older form is closed with its notice turned off, and the registry entry is then set
		// to this form.
		if (Program.DownloadForms.ContainsKey(download)) {
			Program.DownloadForms[download].alertOnClose = false;
			Program.DownloadForms[download].Close();
		}
		Program.DownloadForms[download] = this;
		// The adapter is kept in a field so that Dispose can remove this same listener object.
		downloadStateChangeListener = new DownloadStateChangeHandlerAdapter(Download_StateChanged);
		download.addOnStateChangeListener(downloadStateChangeListener);
		Text = String.Format("Downloading {0}", download.getLink().getName());
		AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		mainPanel = new TableLayoutPanel {
			ColumnCount = 2,
			Dock = DockStyle.Fill,
			RowCount = 2
		};
		mainPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
		mainPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
		// The two 32-pixel rows add up to the client height of 64 set further down.
		mainPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 32F));
		mainPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 32F));
		Label progressLabel = new Label {
			Anchor = AnchorStyles.Right,
			Text = "Download progress:"
		};
		// The label's width is set after it is created so that its default height is kept.
		progressLabel.Size = new System.Drawing.Size(250, progressLabel.Size.Height);
		mainPanel.SetRow(progressLabel, 0);
		mainPanel.SetColumn(progressLabel, 0);
		mainPanel.Controls.Add(progressLabel);
		progressBar = new ProgressBar {
			Anchor = AnchorStyles.Left | AnchorStyles.Right,
			Maximum = 100,
			Minimum = 0
		};
		mainPanel.SetRow(progressBar, 0);
		mainPanel.SetColumn(progressBar, 1);
		mainPanel.Controls.Add(progressBar);
		buttonPanel = new FlowLayoutPanel {
			FlowDirection = FlowDirection.LeftToRight
		};
		continueInBackgroundButton = new Button {
			Text = "Continue in Background"
		};
		continueInBackgroundButton.Click += new EventHandler(ContinueInBackgroundButton_Click);
		continueInBackgroundButton.Size = new System.Drawing.Size(150, continueInBackgroundButton.Size.Height);
		buttonPanel.Controls.Add(continueInBackgroundButton);
		cancelButton = new Button {
			Text = "Cancel"
		};
		cancelButton.Click += new EventHandler(CancelButton_Click);
		buttonPanel.Controls.Add(cancelButton);
		mainPanel.SetRow(buttonPanel, 1);
		mainPanel.SetColumn(buttonPanel, 0);
		// The button row spans both columns and is made 500 wide, the same as the client width.
		mainPanel.SetColumnSpan(buttonPanel, 2);
		buttonPanel.Size = new System.Drawing.Size(500, buttonPanel.Size.Height);
		mainPanel.Controls.Add(buttonPanel);
		Controls.Add(mainPanel);
		ClientSize = new System.Drawing.Size(500, 64);
		StartPosition = FormStartPosition.CenterScreen;
		// Closing by Escape or by the title bar leaves alertOnClose set, so those closes show the
		// background notice.
		Closing += new System.ComponentModel.CancelEventHandler(Form_Closing);
		// KeyPreview lets the form see Escape before the focused control does.
		KeyPreview = true;
		KeyDown += new KeyEventHandler(Form_KeyDown);
	}

	// Shows the download of the link, or of the recording sequence when one is given, queueing it first if need be.
	public static void Open(Link link, LinkList sequence) {
		// A link that is already queued only gets a window for its current download. Otherwise a
		// download is queued and shown only if the sequence can be downloaded, or, with no
		// sequence, if the link is downloadable and the manager does not already have it. In every
		// other case nothing happens.
		var downloads = Program.DownloadManager;
		if (downloads.isInQueue(link))
			new DownloadForm(downloads.getCurrentDownload(link)).Show();
		else if (sequence != null ? downloads.canDownloadSequence(sequence) : link.isDownloadable() && !downloads.has(link))
			new DownloadForm(sequence != null ? downloads.enqueueSequence(sequence) : downloads.enqueue(link)).Show();
	}

	private void PlayDownload() {
		var form = new PlayerForm(download.getPlaylist(), false);
		form.Show();
	}

	private void Download_StateChanged(ContentDownload download) {
		// A cancel is ignored here because CancelButton_Click already closes the form.
		if (download.isCanceled()) return;
		if (download.hasFailed()) {
			MessageBox.Show(this, "The download failed.", "Zenrolio");
			alertOnClose = false;
			Close();
			return;
		}
		if (download.isDone()) {
			// && binds tighter than ||, so this reads as (the player can pause and is on the same
			// URL) or (there is no playlist). In either case the user only gets the finished
			// message and no offer to play.
			if (Program.PlayerForm != null && Program.PlayerForm.CanPause && Program.PlayerForm.Playlist.getLink().getUrl() == download.getLink().getUrl() || download.getPlaylist() == null) {
				MessageBox.Show(this, "The download has finished.", "Zenrolio");
				alertOnClose = false;
				Close();
				return;
			}
			if (MessageBox.Show(this, "The download has finished. Do you want to play it now?", "Zenrolio", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes) {
				PlayDownload();
			}
			alertOnClose = false;
			Close();
			return;
		}
		// The fraction is scaled and truncated, so a progress of 0.426 gives 42. ProgressBar.Value
		// throws for anything outside 0 to 100.
		int progressPercentage = (int) (download.getProgress() * 100.0);
		progressBar.Value = progressPercentage;
	}

	private void ContinueInBackgroundButton_Click(object sender, EventArgs e) {
		alertOnClose = false;
		Close();
	}

	private void CancelButton_Click(object sender, EventArgs e) {
		// The cancel sets a state that Download_StateChanged ignores, so the form closes here
		// without a notice.
		download.cancel();
		alertOnClose = false;
		Close();
	}

	protected override void Dispose(bool disposing) {
		if (disposing && download != null) {
			// Removing the listener stops the download from calling into a disposed form. The
			// entry is removed only if it is still this form, because a newer form for the
			// download may already hold it.
			download.removeOnStateChangeListener(downloadStateChangeListener);
			if (Program.DownloadForms.ContainsKey(download) && Program.DownloadForms[download] == this) {
				Program.DownloadForms.Remove(download);
			}
			// Clearing the fields makes a second Dispose call skip this block.
			download = null;
			downloadStateChangeListener = null;
		}
		base.Dispose(disposing);
	}

	private void Form_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
		if (alertOnClose) MessageBox.Show(this, "This download will continue in the background.");
	}

	private void Form_KeyDown(object sender, KeyEventArgs e) {
		if (e.KeyData == Keys.Escape) {
			Close();
			e.Handled = true;
		}
	}

}

}
