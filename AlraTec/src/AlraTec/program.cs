using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using IKVM.Runtime;
using Rivets;

using com.quadazo.apptoolkit.javaish.io;
using com.quadazo.apptoolkit.shared;
using com.quadazo.apptoolkit.shared.chat;
using com.quadazo.apptoolkit.shared.content;
using com.quadazo.apptoolkit.shared.io;
using com.quadazo.apptoolkit.shared.json.stream;


namespace AlraTec {
class ChatTalkButton : Button {
	protected override bool IsInputKey(Keys keyData) {
		// Space and Return are marked as input keys so the button gets KeyDown and KeyUp for them
		// and can hold talking for as long as the key is down.
		if (keyData == Keys.Space || keyData == Keys.Return) return true;
		return base.IsInputKey(keyData);
	}
}

class ChatTextBox : TextBox {
	protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
		// Enter in an empty message box falls through to the form, where KeyPreview may turn it
		// into push-to-talk only if the box does not have focus.
		if (keyData == Keys.Return && Text != "") {
			((ChatForm) FindForm()).SendTextMessage();
			return true;
		}
		return base.ProcessCmdKey(ref msg, keyData);
	}
}

class ChatForm : Form, ChatSession.Listener {

	[DllImport("user32.dll", SetLastError=true)]
	static extern bool SetForegroundWindow(IntPtr hwnd);

	private ChatSession.Parameters parameters;
	private bool fullDuplexEnabled;
	private bool announceComeAndGo = true;
	private bool announceTextMessages = true;
	private java.util.ArrayList userNames = new java.util.ArrayList();
	private DateTime sessionStartTime = DateTime.Now;
	private System.Media.SoundPlayer welcomeSoundPlayer = new System.Media.SoundPlayer(Properties.Resources.chat_welcome);
	private System.Media.SoundPlayer startTalkingSoundPlayer = new System.Media.SoundPlayer(Properties.Resources.chat_start_talking);
	private System.Media.SoundPlayer stopTalkingSoundPlayer = new System.Media.SoundPlayer(Properties.Resources.chat_stop_talking);

	private FlowLayoutPanel buttonPanel;
	private CheckBox muteCheckBox;
	private ChatTalkButton talkButton;
	private CheckBox announceComeAndGoCheckBox;
	private CheckBox announceTextMessagesCheckBox;
	private SplitContainer splitContainer;
	private ListView userListView;
	private RichTextBox textChatHistoryBox;
	private TextBox textChatInputBox;
	private ChatSession session;

	public ChatForm(ChatSession.Parameters parameters) {
		this.parameters = parameters;
		// Settings are loaded before the checkboxes are built, because the checkboxes take their
		// initial state from these fields.
		LoadSettings();
		SetForegroundWindow(Handle);
		session = Program.ChatSessionFactory.newChatSession(parameters);
		// Full duplex is offered only when the room supports it and a microphone is available. It
		// stays off unless the user confirms they are wearing headphones; the message treats a No
		// answer as a choice of push-to-talk.
		if (parameters.isFullDuplex() && session.isVoiceInputAvailable()) {
			string message = "This chat room supports full duplex. This means that people in this chat room can talk without having to hold down the Enter key. However, to use this feature, you must be using headphones. If you answer no to the following question, then you will enter the room in the normal push-to-talk mode.  Are you using headphones now?";
			if (MessageBox.Show(this, message, "Zenrolio", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
				fullDuplexEnabled = true;
			}
		}
		Text = parameters.getRoomName();
		AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		WindowState = FormWindowState.Maximized;
		Program.ApplyDisplaySettings(this);
		// Init controls.
		splitContainer = new SplitContainer {
			Dock = DockStyle.Fill,
			TabStop = false
		};
		userListView = new ListView {
			Dock = DockStyle.Fill,
			MultiSelect = false,
			Text = "Users",
			View = View.List
		};
		Program.ApplyDisplaySettings(userListView);
		splitContainer.Panel1.Controls.Add(userListView);
		Label userListLabel = new Label {
			Dock = DockStyle.Top,
			Text = "Users"
		};
		Program.ApplyDisplaySettings(userListLabel);
		splitContainer.Panel1.Controls.Add(userListLabel);
		textChatHistoryBox = new RichTextBox {
			AccessibleName = "Text chat",
			Dock = DockStyle.Fill,
			Multiline = true,
			ReadOnly = true
		};
		Program.ApplyDisplaySettings(textChatHistoryBox);
		splitContainer.Panel2.Controls.Add(textChatHistoryBox);
		Label textChatHistoryLabel = new Label {
			Dock = DockStyle.Top,
			Text = "Text chat"
		};
		Program.ApplyDisplaySettings(textChatHistoryLabel);
		splitContainer.Panel2.Controls.Add(textChatHistoryLabel);
		textChatInputBox = new ChatTextBox {
			AccessibleName = "Your message",
			Dock = DockStyle.Bottom
		};
		Program.ApplyDisplaySettings(textChatInputBox);
		splitContainer.Panel2.Controls.Add(textChatInputBox);
		Controls.Add(splitContainer);
		buttonPanel = new FlowLayoutPanel {
			Dock = DockStyle.Bottom,
			FlowDirection = FlowDirection.LeftToRight
		};
		// Full duplex gets a mute checkbox instead of a talk button. With no voice input at all,
		// neither control is created, so talkButton and muteCheckBox may both be null.
		if (fullDuplexEnabled) {
			muteCheckBox = new CheckBox {
				Text = "Mute my microphone"
			};
			Program.ApplyDisplaySettings(muteCheckBox);
			muteCheckBox.CheckedChanged += new EventHandler(MuteCheckBox_CheckedChanged);
			buttonPanel.Controls.Add(muteCheckBox);
		}
		else if (session.isVoiceInputAvailable()) {
			talkButton = new ChatTalkButton {
				Text = "Talk"
			};
			Program.ApplyDisplaySettings(talkButton);
			talkButton.KeyDown += new KeyEventHandler(TalkButton_KeyDown);
			talkButton.KeyUp += new KeyEventHandler(TalkButton_KeyUp);
			talkButton.MouseDown += new MouseEventHandler(TalkButton_MouseDown);
			talkButton.MouseUp += new MouseEventHandler(TalkButton_MouseUp);
			buttonPanel.Controls.Add(talkButton);
		}
		announceComeAndGoCheckBox = new CheckBox {
			Text = "Announce when people enter or leave the room",
			Checked = announceComeAndGo
		};
		Program.ApplyDisplaySettings(announceComeAndGoCheckBox);
		announceComeAndGoCheckBox.CheckedChanged += new EventHandler(AnnounceComeAndGoCheckBox_CheckedChanged);
		buttonPanel.Controls.Add(announceComeAndGoCheckBox);
		announceTextMessagesCheckBox = new CheckBox {
			Text = "Announce text chat messages",
			Checked = announceTextMessages
		};
		Program.ApplyDisplaySettings(announceTextMessagesCheckBox);
		announceTextMessagesCheckBox.CheckedChanged += new EventHandler(AnnounceTextMessagesCheckBox_CheckedChanged);
		buttonPanel.Controls.Add(announceTextMessagesCheckBox);
		Program.ApplyDisplaySettings(buttonPanel);
		Controls.Add(buttonPanel);
		KeyPreview = true;
		KeyDown += new KeyEventHandler(Form_KeyDown);
		KeyUp += new KeyEventHandler(Form_KeyUp);
		Deactivate += new EventHandler(Form_Deactivate);
		Shown += new EventHandler(Form_Shown);
		// The session is opened last, after every control exists, so listener callbacks such as
		// onOpen find the list view and history box ready.
		OpenSession();
	}

	private void OpenSession() {
		// Full duplex has to be set on the session before open, and the listener added before
		// open, so that no early events are missed.
		if (fullDuplexEnabled) {
			session.setFullDuplexEnabled(true);
		}
		session.addListener(this);
		session.open();
	}

	private void CloseSession() {
		if (session != null) {
			session.Dispose();
			session = null;
		}
	}

	private void UpdateUserListView() {
		// The old list is kept so the view can be updated item by item rather than rebuilt, which
		// can help keep a screen reader's position in the list.
		var oldNames = userNames;
		userNames = new java.util.ArrayList();
		java.util.List userList = ChatUtil.getSortedUserList(session);
		for (int i = 0; i < userList.size(); i++) {
			ChatSession.User user = (ChatSession.User) userList.get(i);
			string name = user.getDisplayName();
			// The "(talking)" suffix is shown only in push-to-talk rooms; in full-duplex rooms a
			// talking user's entry is left unchanged.
			if (!parameters.isFullDuplex() && user.isTalking()) {
				name += " (talking)";
			}
			userNames.add(name);
		}
		ListViewUpdater.UpdateListViewInPlace(userListView, oldNames, userNames);
	}

	public void onError(string message) {
		MessageBox.Show(this, message, "Zenrolio");
		Close();
	}

	public void onOpen() {
		sessionStartTime = DateTime.Now;
		UpdateUserListView();
		welcomeSoundPlayer.Play();
	}

	private bool ShouldAnnounceEntranceOrExit() {
		// Wait a few seconds after joining before announcing joins and leaves to the screen reader to avoid stepping on the welcome sound.
		return DateTime.Now.Ticks - sessionStartTime.Ticks >= TimeSpan.TicksPerSecond * 5 && announceComeAndGo && (session.isFullDuplexEnabled() || !session.isTalking());
	}

	public void onUserJoin(ChatSession.User user) {
		UpdateUserListView();
		if (ShouldAnnounceEntranceOrExit()) {
			ScreenReaderOutput.Say(user.getDisplayName() + " has entered the chat room.", false, false);
		}
	}

	public void onUserLeave(ChatSession.User user) {
		UpdateUserListView();
		if (ShouldAnnounceEntranceOrExit()) {
			ScreenReaderOutput.Say(user.getDisplayName() + " has left the chat room.", false, false);
		}
	}

	public void onUserUpdate(ChatSession.User user) {
		UpdateUserListView();
	}

	public void onUserStartTalking(ChatSession.User user) {
		if (!parameters.isFullDuplex()) UpdateUserListView();
	}

	public void onUserStopTalking(ChatSession.User user) {
		if (!parameters.isFullDuplex()) {
			UpdateUserListView();
			stopTalkingSoundPlayer.Play();
		}
	}

	public void onTextMessageFromRoom(ChatSession.TextMessage textMessage) {
		string message = textMessage.getSender().getDisplayName() + ": " + textMessage.getMessage();
		// The history box gets a line break only between messages, so it never starts with an
		// empty line.
		if (textChatHistoryBox.Text != "") textChatHistoryBox.AppendText("\r\n");
		textChatHistoryBox.AppendText(message);
		textChatHistoryBox.ScrollToCaret();
		// The second argument is true while the user has a draft in the message box, so the
		// announcement is handled differently when they are typing.
		if (announceTextMessages) ScreenReaderOutput.Say(message, textChatInputBox.Text != "", false);
	}

	public bool ProcessKey(Keys keyData) {
		if (keyData == Keys.Escape || keyData == (Keys.W | Keys.Control)) {
			Close();
			return true;
		}
		return false;
	}

	private void PttDown() {
		// Guards make repeated or stray calls harmless: talking starts only on an open session
		// with voice input that is not already talking, and the start sound plays only then.
		if (session == null || !session.isOpen() || session.isTalking() || !session.isVoiceInputAvailable()) return;
		session.startTalking();
		startTalkingSoundPlayer.Play();
	}

	private void PttUp() {
		if (session == null || !session.isOpen() || !session.isTalking()) return;
		session.stopTalking();
		stopTalkingSoundPlayer.Play();
	}

	private void Form_KeyDown(object sender, KeyEventArgs e) {
		// While push-to-talk is held, every further KeyDown, including Escape, is swallowed so the
		// key's auto repeat cannot restart talking or reach other handlers; the form cannot be
		// closed from the keyboard until the key is released.
		if (session != null && session.isTalking() && !session.isFullDuplexEnabled()) {
			// Prevent auto repeat.
			e.Handled = true;
			return;
		}
		// Enter means push-to-talk only when the message box lacks focus, because there Enter
		// sends the typed text instead.
		if (!textChatInputBox.Focused && session != null && session.isOpen() && !session.isFullDuplexEnabled() && e.KeyData == Keys.Return) {
			PttDown();
			e.Handled = true;
			return;
		}
		if (ProcessKey(e.KeyData)) {
			e.Handled = true;
			return;
		}
	}

	private void Form_KeyUp(object sender, KeyEventArgs e) {
		// Must mirror the KeyDown condition exactly; otherwise a press that started talking could
		// be released without stopping it.
		if (!textChatInputBox.Focused && session != null && session.isOpen() && !session.isFullDuplexEnabled() && e.KeyData == Keys.Return) {
			PttUp();
			e.Handled = true;
			return;
		}
	}

	private void TalkButton_KeyDown(object sender, KeyEventArgs e) {
		if (session != null && session.isTalking() && !session.isFullDuplexEnabled()) {
			// Prevent auto repeat.
			e.Handled = true;
			return;
		}
		if (session == null || !session.isOpen() || session.isFullDuplexEnabled()) return;
		if (e.KeyData == Keys.Return || e.KeyData == Keys.Space) {
			PttDown();
			e.Handled = true;
			return;
		}
	}

	private void TalkButton_KeyUp(object sender, KeyEventArgs e) {
		if (session == null || !session.isOpen() || session.isFullDuplexEnabled()) return;
		if (e.KeyData == Keys.Return || e.KeyData == Keys.Space) {
			PttUp();
			e.Handled = true;
			return;
		}
	}

	private void TalkButton_MouseDown(object sender, MouseEventArgs e) {
		if (session == null || !session.isOpen() || session.isFullDuplexEnabled()) return;
		PttDown();
	}

	private void TalkButton_MouseUp(object sender, MouseEventArgs e) {
		if (session == null || !session.isOpen() || session.isFullDuplexEnabled()) return;
		PttUp();
	}

	private void Form_Deactivate(object sender, EventArgs e) {
		// If the user leaves the chat form while still holding down the Enter key, then she can freely talk in other applications, even though the PTT button was released.
		if (session != null && !session.isFullDuplexEnabled() && session.isTalking()) PttUp();
	}

	private void MuteCheckBox_CheckedChanged(object sender, EventArgs e) {
		// In full duplex, unchecking mute starts continuous talking and checking it stops it;
		// push-to-talk handlers ignore the session while full duplex is on.
		if (muteCheckBox.Checked && session != null && session.isTalking()) session.stopTalking();
		else if (!muteCheckBox.Checked && session != null && session.isOpen() && !session.isTalking()) session.startTalking();
	}

	private void AnnounceComeAndGoCheckBox_CheckedChanged(object sender, EventArgs e) {
		announceComeAndGo = announceComeAndGoCheckBox.Checked;
		SaveSettings();
	}

	private void AnnounceTextMessagesCheckBox_CheckedChanged(object sender, EventArgs e) {
		announceTextMessages = announceTextMessagesCheckBox.Checked;
		SaveSettings();
	}

	/**
	 * Send the text in textChatInputBox to the chat room.
	 */
	public void SendTextMessage() {
		// The message box is cleared before sending, so an Enter pressed during the send cannot
		// resend the same text.
		if (textChatInputBox.Text != "") {
			string message = textChatInputBox.Text;
			textChatInputBox.Text = "";
			session.sendTextMessageToRoom(message);
		}
	}

	private void Form_Shown(object sender, EventArgs e) {
		if (talkButton != null) talkButton.Focus();
		else if (muteCheckBox != null) muteCheckBox.Focus();
	}

	protected override void Dispose(bool disposing) {
		if (disposing) {
			CloseSession();
		}
		base.Dispose(disposing);
	}

	private string SettingsPath {
		get { return (Path.Combine(Program.LocalApplicationDirectoryPath, "chat_settings.json")); }
	}

	private void LoadSettings() {
		var file = new java.io.File(SettingsPath);
		// No file keeps the default of announcing both. Names that are not recognised are skipped,
		// so extra keys in the file are tolerated.
		if (!file.exists()) return;
		var reader = new DefaultJsonReader(new JavaishToSharedReaderAdapter(new java.io.InputStreamReader(new java.io.BufferedInputStream(new java.io.FileInputStream(SettingsPath)))));
		try {
			reader.beginObject();
			while (reader.hasNext()) {
				string name = reader.nextName();
				if (name == "should_announce_come_and_go") announceComeAndGo = reader.nextBoolean();
				else if (name == "should_announce_text_messages") announceTextMessages = reader.nextBoolean();
				else reader.skipValue();
			}
			reader.endObject();
		} catch (com.quadazo.apptoolkit.shared.json.exception.JsonDeserializationException) {
			// A malformed file or value keeps what was read before it and the defaults for the
			// rest, so the room still opens.
		} finally {
			reader.close();
		}
	}

	private void SaveSettings() {
		// The whole file is rewritten on every checkbox change, always with both keys.
		var writer = new java.io.OutputStreamWriter(new java.io.BufferedOutputStream(new java.io.FileOutputStream(SettingsPath)));
		var jsonWriter = new DefaultJsonWriter(writer);
		jsonWriter.beginObject();
		jsonWriter.name("should_announce_come_and_go");
		jsonWriter.value(announceComeAndGo);
		jsonWriter.name("should_announce_text_messages");
		jsonWriter.value(announceTextMessages);
		jsonWriter.endObject();
		jsonWriter.close();
		writer.close();
	}

}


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
		// Only one window per download: an existing one is closed silently, without the "continues
		// in the background" alert, before this one takes its slot.
		if (Program.DownloadForms.ContainsKey(download)) {
			Program.DownloadForms[download].alertOnClose = false;
			Program.DownloadForms[download].Close();
		}
		Program.DownloadForms[download] = this;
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
		mainPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 32F));
		mainPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 32F));
		Label progressLabel = new Label {
			Anchor = AnchorStyles.Right,
			Text = "Download progress:"
		};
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
		mainPanel.SetColumnSpan(buttonPanel, 2);
		buttonPanel.Size = new System.Drawing.Size(500, buttonPanel.Size.Height);
		mainPanel.Controls.Add(buttonPanel);
		Controls.Add(mainPanel);
		ClientSize = new System.Drawing.Size(500, 64);
		StartPosition = FormStartPosition.CenterScreen;
		Closing += new System.ComponentModel.CancelEventHandler(Form_Closing);
		KeyPreview = true;
		KeyDown += new KeyEventHandler(Form_KeyDown);
	}

	// Shows the download of the link, or of the recording sequence when one is given, queueing it first if need be.
	public static void Open(Link link, LinkList sequence) {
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
		if (download.isCanceled()) return;
		if (download.hasFailed()) {
			MessageBox.Show(this, "The download failed.", "Zenrolio");
			// Every path that closes the form on purpose clears alertOnClose first, so the
			// background notice appears only when the window is closed some other way, such as the
			// title bar close button.
			alertOnClose = false;
			Close();
			return;
		}
		if (download.isDone()) {
			// && binds tighter than ||, so this branch runs either when the open player can pause
			// and shows the same link URL as this download, or when the download has no playlist.
			// In both cases there is nothing to offer to play.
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
		// getProgress is treated as a fraction from 0 to 1, so 0.425 becomes 42; the bar's range
		// is 0 to 100, and a value outside it would make the ProgressBar throw.
		int progressPercentage = (int) (download.getProgress() * 100.0);
		progressBar.Value = progressPercentage;
	}

	private void ContinueInBackgroundButton_Click(object sender, EventArgs e) {
		alertOnClose = false;
		Close();
	}

	private void CancelButton_Click(object sender, EventArgs e) {
		download.cancel();
		alertOnClose = false;
		Close();
	}

	protected override void Dispose(bool disposing) {
		if (disposing && download != null) {
			download.removeOnStateChangeListener(downloadStateChangeListener);
			// The entry is removed only if it still points at this form, so a newer window for the
			// same download keeps its registration when an older one is disposed.
			if (Program.DownloadForms.ContainsKey(download) && Program.DownloadForms[download] == this) {
				Program.DownloadForms.Remove(download);
			}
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

class ListFormListView : ListView {
	const int WM_KEYDOWN = 0x100;

	public override bool PreProcessMessage(ref Message msg) {
		// Mono's ListView moves Left and Right by a whole column before ProcessCmdKey runs, so they go there first.
		if (Environment.OSVersion.Platform != PlatformID.Win32NT && msg.Msg == WM_KEYDOWN) {
			Keys keyData = (Keys) msg.WParam.ToInt32() | ModifierKeys;
			if ((keyData == Keys.Left || keyData == Keys.Right) && ProcessCmdKey(ref msg, keyData)) {
				return true;
			}
		}
		return base.PreProcessMessage(ref msg);
	}

	protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
		// The form's key handling runs first; Left and Right move the selection one item at a time
		// and are consumed even at the ends of the list.
		if (((ListForm) FindForm()).ProcessKey(keyData)) {
			return true;
		}
		if (keyData == Keys.Left && SelectedIndices.Count > 0) {
			int index = SelectedIndices[0];
			if (index > 0) {
				SelectedIndices.Clear();
				SelectedIndices.Add(index - 1);
				FocusedItem = Items[SelectedIndices[0]];
			}
			return true;
		}
		if (keyData == Keys.Right && SelectedIndices.Count > 0) {
			int index = SelectedIndices[0];
			if (index + 1 < Items.Count) {
				SelectedIndices.Clear();
				SelectedIndices.Add(index + 1);
				FocusedItem = Items[SelectedIndices[0]];
			}
			return true;
		}
		return base.ProcessCmdKey(ref msg, keyData);
	}
}

class ListFormSearchBox : TextBox {

	[DllImport("user32.dll", SetLastError = true)]
	static extern IntPtr FindWindow(string lpszClass, string lpszWindow);

	[DllImport("user32.dll")]
	static extern int PostMessage(IntPtr hwnd, int msg, int wParam, int lParam);

	const int WM_USER = 0x400;

	protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
		if (keyData == Keys.Return && Text != "") {
			ListForm listForm = (ListForm) FindForm();
			// Enter with text either opens the chosen instant result or runs a full search. Down
			// and Escape are handled here only in instant search mode, and otherwise behave as in
			// a normal text box.
			if (listForm.IsInstantSearchEnabled) listForm.LoadSelectedSearchResult();
			else listForm.LoadNonInstantSearch();
			return true;
		}
		if (keyData == Keys.Down) {
			ListForm listForm = (ListForm) FindForm();
			if (listForm.IsInstantSearchEnabled) {
				listForm.FocusListView();
				return true;
			}
		}
		if (keyData == Keys.Escape) {
			ListForm listForm = (ListForm) FindForm();
			if (listForm.IsInstantSearchEnabled) {
				listForm.CancelSearch();
				listForm.FocusListView();
				return true;
			}
		}
		if (keyData == Keys.F7) {
			IntPtr quadazoHwnd = FindWindow("Quadazo:SAMNDesktopForm", null);
			// The target window is allowed to come to the foreground before the message is posted
			// to it.
			Program.AllowSetForegroundWindowByTargetAppWindow(quadazoHwnd);
			PostMessage(quadazoHwnd, WM_USER + 1, 0, 0);
			return true;
		}
		return base.ProcessCmdKey(ref msg, keyData);
	}
}

class ListBackStackEntry {
	public LinkList List { get; set; }
	public IList<Link> Items { get; set; }
	public string NextPageUrl { get; set; }
	public int OriginalListLength { get; set; }
	public bool ListSpansMultiplePages { get; set; }
	public int SelectedIndex { get; set; }
}

class SearchScope {

	public string Name { get; set; }
	public string Url { get; set; }
	public bool AllowsInstantSearch { get; set; }

}

}
