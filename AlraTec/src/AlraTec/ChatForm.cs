/*
 * Runs a voice and text chat room window for one session built from the given parameters, and
 * serves as that session's listener. The constructor loads the saved announcement settings, asks
 * about full duplex and builds the controls, and only then opens the session. Session callbacks
 * refresh the user list, play sounds and speak announcements through the screen reader. Key, mouse
 * and focus handlers drive push-to-talk through PttDown and PttUp. Each change to the two
 * announcement checkboxes rewrites a JSON settings file, which the next form reads back.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using com.quadazo.apptoolkit.javaish.io;
using com.quadazo.apptoolkit.shared.chat;
using com.quadazo.apptoolkit.shared.json.stream;


namespace AlraTec {
class ChatTalkButton : Button {
	/// <summary>
	/// Reporting Space and Return as input keys lets them reach the button as ordinary KeyDown and
	/// KeyUp events, which the talk handlers treat as press and release.
	/// </summary>
	protected override bool IsInputKey(Keys keyData) {
		if (keyData == Keys.Space || keyData == Keys.Return) return true;
		return base.IsInputKey(keyData);
	}
}

class ChatTextBox : TextBox {
	/// <summary>
	/// Return with unsent text sends it through the owning ChatForm and consumes the key. With an
	/// empty box, Return falls through to normal processing, and Form_KeyDown ignores it because
	/// this box has focus. The cast assumes the box sits on a ChatForm.
	/// </summary>
	protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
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
	/// <summary>
	/// Set only when the room supports full duplex, voice input is available and the user answers
	/// Yes. It decides whether a mute checkbox or a talk button is built.
	/// </summary>
	private bool fullDuplexEnabled;
	private bool announceComeAndGo = true;
	private bool announceTextMessages = true;
	/// <summary>
	/// Holds the display strings last pushed to userListView, so the next refresh can pass them as
	/// the old list.
	/// </summary>
	private java.util.ArrayList userNames = new java.util.ArrayList();
	/// <summary>
	/// Reset in onOpen. ShouldAnnounceEntranceOrExit measures its quiet period from this time.
	/// </summary>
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
		// Settings are loaded before the checkboxes exist, so they are created with the saved
		// values as their Checked state.
		LoadSettings();
		// Reading Handle forces the window handle to exist, so the window can come to the
		// foreground before the dialog below is shown.
		SetForegroundWindow(Handle);
		session = Program.ChatSessionFactory.newChatSession(parameters);
		// Rooms without full duplex, or sessions without voice input, skip the question and stay
		// in push-to-talk mode.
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
		// Full duplex gets a mute checkbox and push-to-talk with voice input gets a Talk button.
		// Without voice input neither control is built, and both fields stay null.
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
		// KeyPreview lets the form see keys before the focused control, so Return works as
		// push-to-talk from any control except the message box.
		KeyPreview = true;
		KeyDown += new KeyEventHandler(Form_KeyDown);
		KeyUp += new KeyEventHandler(Form_KeyUp);
		Deactivate += new EventHandler(Form_Deactivate);
		Shown += new EventHandler(Form_Shown);
		// Opening comes last, so any callback that arrives finds every control already built.
		OpenSession();
	}

	/// <summary>
	/// Full duplex is applied before the listener is added and the session is opened, so the
	/// session starts in that mode.
	/// </summary>
	private void OpenSession() {
		if (fullDuplexEnabled) {
			session.setFullDuplexEnabled(true);
		}
		session.addListener(this);
		session.open();
	}

	/// <summary>
	/// The null check makes repeated calls harmless. Nulling the field makes every handler that
	/// tests session != null do nothing afterwards.
	/// </summary>
	private void CloseSession() {
		if (session != null) {
			session.Dispose();
			session = null;
		}
	}

	/// <summary>
	/// Rebuilds the names from the sorted user list. In push-to-talk rooms a talking user shown as
	/// "Guest" becomes "Guest (talking)". The old and new lists then go to the in-place updater.
	/// </summary>
	private void UpdateUserListView() {
		var oldNames = userNames;
		userNames = new java.util.ArrayList();
		java.util.List userList = ChatUtil.getSortedUserList(session);
		for (int i = 0; i < userList.size(); i++) {
			ChatSession.User user = (ChatSession.User) userList.get(i);
			string name = user.getDisplayName();
			if (!parameters.isFullDuplex() && user.isTalking()) {
				name += " (talking)";
			}
			userNames.add(name);
		}
		ListViewUpdater.UpdateListViewInPlace(userListView, oldNames, userNames);
	}

	/// <summary>
	/// Shows the session's error message and then closes the room.
	/// </summary>
	public void onError(string message) {
		MessageBox.Show(this, message, "Zenrolio");
		Close();
	}

	/// <summary>
	/// Restarting the clock here makes the quiet period count from the moment the session opens,
	/// not from construction.
	/// </summary>
	public void onOpen() {
		sessionStartTime = DateTime.Now;
		UpdateUserListView();
		welcomeSoundPlayer.Play();
	}

	/// <summary>
	/// Example: a join 3 seconds after onOpen is not spoken, but one 5 or more seconds after is.
	/// Announcements are also held back while the user is talking in push-to-talk mode, or when the
	/// user turned them off.
	/// </summary>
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

	/// <summary>
	/// Full duplex rooms never show a talking marker, so no refresh is needed there.
	/// </summary>
	public void onUserStartTalking(ChatSession.User user) {
		if (!parameters.isFullDuplex()) UpdateUserListView();
	}

	/// <summary>
	/// In push-to-talk rooms the stop sound plays whenever any user stops talking.
	/// </summary>
	public void onUserStopTalking(ChatSession.User user) {
		if (!parameters.isFullDuplex()) {
			UpdateUserListView();
			stopTalkingSoundPlayer.Play();
		}
	}

	/// <summary>
	/// A line break is added only between entries, so the history never starts with an empty line.
	/// The second Say argument is true only while the user has unsent text in the input box.
	/// </summary>
	public void onTextMessageFromRoom(ChatSession.TextMessage textMessage) {
		string message = textMessage.getSender().getDisplayName() + ": " + textMessage.getMessage();
		if (textChatHistoryBox.Text != "") textChatHistoryBox.AppendText("\r\n");
		textChatHistoryBox.AppendText(message);
		textChatHistoryBox.ScrollToCaret();
		if (announceTextMessages) ScreenReaderOutput.Say(message, textChatInputBox.Text != "", false);
	}

	/// <summary>
	/// Escape or Ctrl+W closes the room. The return value tells the caller whether the key was
	/// consumed.
	/// </summary>
	public bool ProcessKey(Keys keyData) {
		if (keyData == Keys.Escape || keyData == (Keys.W | Keys.Control)) {
			Close();
			return true;
		}
		return false;
	}

	/// <summary>
	/// The guards turn repeated or ill-timed presses into no-ops, so the start sound plays only
	/// when talking actually begins.
	/// </summary>
	private void PttDown() {
		if (session == null || !session.isOpen() || session.isTalking() || !session.isVoiceInputAvailable()) return;
		session.startTalking();
		startTalkingSoundPlayer.Play();
	}

	/// <summary>
	/// Stops talking and plays the stop sound only when the session is open and talking. Other
	/// calls do nothing.
	/// </summary>
	private void PttUp() {
		if (session == null || !session.isOpen() || !session.isTalking()) return;
		session.stopTalking();
		stopTalkingSoundPlayer.Play();
	}

	/// <summary>
	/// While talking in push-to-talk mode, every key-down is swallowed, including auto-repeated
	/// Return. This also means Escape does not close the room while talking.
	/// </summary>
	private void Form_KeyDown(object sender, KeyEventArgs e) {
		if (session != null && session.isTalking() && !session.isFullDuplexEnabled()) {
			// Prevent auto repeat.
			e.Handled = true;
			return;
		}
		// Return starts talking only when the message box lacks focus. With focus there,
		// ChatTextBox handles Return instead.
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

	/// <summary>
	/// Release counterpart of the Return branch in Form_KeyDown, under the same conditions.
	/// </summary>
	private void Form_KeyUp(object sender, KeyEventArgs e) {
		if (!textChatInputBox.Focused && session != null && session.isOpen() && !session.isFullDuplexEnabled() && e.KeyData == Keys.Return) {
			PttUp();
			e.Handled = true;
			return;
		}
	}

	/// <summary>
	/// Lets the focused Talk button start talking with either Return or Space. It swallows
	/// auto-repeat while already talking.
	/// </summary>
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

	/// <summary>
	/// Releasing Return or Space on the Talk button stops talking, except in full duplex or when no
	/// session is open.
	/// </summary>
	private void TalkButton_KeyUp(object sender, KeyEventArgs e) {
		if (session == null || !session.isOpen() || session.isFullDuplexEnabled()) return;
		if (e.KeyData == Keys.Return || e.KeyData == Keys.Space) {
			PttUp();
			e.Handled = true;
			return;
		}
	}

	/// <summary>
	/// Mouse press and release on the Talk button mirror the key handlers.
	/// </summary>
	private void TalkButton_MouseDown(object sender, MouseEventArgs e) {
		if (session == null || !session.isOpen() || session.isFullDuplexEnabled()) return;
		PttDown();
	}

	private void TalkButton_MouseUp(object sender, MouseEventArgs e) {
		if (session == null || !session.isOpen() || session.isFullDuplexEnabled()) return;
		PttUp();
	}

	/// <summary>
	/// Ends talking through PttUp, which also plays the stop sound.
	/// </summary>
	private void Form_Deactivate(object sender, EventArgs e) {
		// If the user leaves the chat form while still holding down the Enter key, then she can freely talk in other applications, even though the PTT button was released.
		if (session != null && !session.isFullDuplexEnabled() && session.isTalking()) PttUp();
	}

	/// <summary>
	/// Muting is done by stopping the session's talking. Unmuting starts talking again only if the
	/// session is still open.
	/// </summary>
	private void MuteCheckBox_CheckedChanged(object sender, EventArgs e) {
		if (muteCheckBox.Checked && session != null && session.isTalking()) session.stopTalking();
		else if (!muteCheckBox.Checked && session != null && session.isOpen() && !session.isTalking()) session.startTalking();
	}

	/// <summary>
	/// Every toggle rewrites the whole settings file right away.
	/// </summary>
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
		// Empty text is ignored. The box is cleared before the send, so the text is taken only
		// once.
		if (textChatInputBox.Text != "") {
			string message = textChatInputBox.Text;
			textChatInputBox.Text = "";
			session.sendTextMessageToRoom(message);
		}
	}

	/// <summary>
	/// Initial focus goes to the Talk button, or else the mute checkbox, so the voice control can
	/// be used at once.
	/// </summary>
	private void Form_Shown(object sender, EventArgs e) {
		if (talkButton != null) talkButton.Focus();
		else if (muteCheckBox != null) muteCheckBox.Focus();
	}

	/// <summary>
	/// The session is closed only on an explicit dispose, not on the finalizer path.
	/// </summary>
	protected override void Dispose(bool disposing) {
		if (disposing) {
			CloseSession();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// The file lives in the program's local application directory, shared by every room.
	/// </summary>
	private string SettingsPath {
		get { return (Path.Combine(Program.LocalApplicationDirectoryPath, "chat_settings.json")); }
	}

	/// <summary>
	/// A missing file leaves the defaults. Unknown names are skipped, so extra keys in the file do
	/// no harm.
	/// </summary>
	private void LoadSettings() {
		var file = new java.io.File(SettingsPath);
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
			// The reader is closed in the finally block, so it closes after both a successful read
			// and a malformed file.
			reader.close();
		}
	}

	/// <summary>
	/// Overwrites the file with one object holding both flags. The JSON writer is closed before the
	/// stream writer beneath it.
	/// </summary>
	private void SaveSettings() {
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

}
