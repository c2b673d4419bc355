/*
 * Drives ChatForm end to end in the running program shared by the "Program" collection. A room
 * opens either when a list item is served with the chat-session-parameters type, or when a "chat:"
 * copy-data message reaches the program's window. Other people in the room are extra sessions from
 * Program.ChatSessionFactory, whose listeners record what they hear. Input is simulated with
 * posted window messages, which arrive asynchronously, so form state is read and changed through
 * f.Ui and polled with f.WaitFor. Each test uses its own port so rooms from different tests never
 * share users.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AlraTec;
using com.quadazo.apptoolkit.shared.chat;
using com.quadazo.apptoolkit.shared.content;
using com.quadazo.apptoolkit.shared.json.stream;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Chat rooms of the TeamTalk stand-in as the program opens them: ChatForm on the program's TeamTalkChatSession,
	/// from a list item or the companion's chat: message. The other users are sessions made by the program's factory.
	/// </summary>
	[Collection("Program")]
	public class ChatFormTests : IDisposable
	{
		const int WM_ACTIVATE = 0x6, WM_KEYDOWN = 0x100, WM_KEYUP = 0x101, WM_LBUTTONDOWN = 0x201, WM_LBUTTONUP = 0x202;
		readonly ProgramFixture f;
		/// <summary>
		/// Named by ZENROLIO_STUB_LOG in the constructor; the stub writes lines such as the
		/// SA_SayEx ones here, and the tests read them back to see what was spoken.
		/// </summary>
		readonly string log = Path.GetTempFileName();
		/// <summary>
		/// Needs ZENROLIO_APPDATA_DIR to be set, because Path.Combine throws on null; deleting this
		/// file in Dispose makes every test start from the default announcement settings.
		/// </summary>
		readonly string settings = Path.Combine(Environment.GetEnvironmentVariable("ZENROLIO_APPDATA_DIR"), "chat_settings.json");
		/// <summary>
		/// Sessions made by Join; they were created on the UI thread, so Dispose also disposes them
		/// there.
		/// </summary>
		readonly List<ChatSession> others = new List<ChatSession>();

		public ChatFormTests(ProgramFixture fixture)
		{
			f = fixture;
			Environment.SetEnvironmentVariable("ZENROLIO_STUB_LOG", log);
		}

		public void Dispose()
		{
			f.Ui(() => others.ForEach(s => s.Dispose()));
			Environment.SetEnvironmentVariable("ZENROLIO_STUB_LOG", null);
			File.Delete(log);
			File.Delete(settings);
		}

		/// <summary>
		/// Records only four kinds of event, as "left X", "talking X", "quiet X" and "X: text";
		/// joins and updates are ignored, so the counts the tests check include only these four.
		/// </summary>
		class Listener : ChatSession.Listener
		{
			readonly List<string> events;
			public Listener(List<string> events) { this.events = events; }
			public void onError(string message) { }
			public void onOpen() { }
			public void onUserJoin(ChatSession.User u) { }
			public void onUserLeave(ChatSession.User u) { events.Add("left " + u.getDisplayName()); }
			public void onUserUpdate(ChatSession.User u) { }
			public void onUserStartTalking(ChatSession.User u) { events.Add("talking " + u.getDisplayName()); }
			public void onUserStopTalking(ChatSession.User u) { events.Add("quiet " + u.getDisplayName()); }
			public void onTextMessageFromRoom(ChatSession.TextMessage m) { events.Add(m.getSender().getDisplayName() + ": " + m.getMessage()); }
		}

		/// <summary>
		/// Builds the parameters with the same TCP and UDP port and room_name set to user + "'s
		/// room", which is the title Room searches for; for example Json("carol", 10402, "/Chat/")
		/// gives the title "carol's room". The values are joined without escaping, so names must
		/// not contain quotes.
		/// </summary>
		static string Json(string user, int port, string path, bool fullDuplex = false)
		{
			return "{\"host\":\"chat.example\",\"tcp_port\":" + port + ",\"udp_port\":" + port + ",\"user_display_name\":\"" + user + "\",\"channel_path\":\""
				+ path + "\",\"is_full_duplex\":" + (fullDuplex ? "true" : "false") + ",\"room_name\":\"" + user + "'s room\"}";
		}

		/// <summary>Another user in the room; what it hears goes to the returned list.</summary>
		(ChatSession, List<string>) Join(string user, int port, string path = "/Chat/")
		{
			var events = new List<string>();
			var session = f.Ui(() => {
				// The listener is attached before open, so events raised from open onward reach
				// the list.
				var s = Program.ChatSessionFactory.newChatSession(Program.ChatSessionFactory.chatSessionParametersFromJson(new NonBufferedJsonReader(Json(user, port, path))));
				s.addListener(new Listener(events));
				s.open();
				return s;
			});
			others.Add(session);
			return (session, events);
		}

		void Companion(string user, int port, string path = "/Chat/", bool fullDuplex = false)
		{
			// Does what the companion does: it copies "chat:" plus the parameters to the program's
			// window, found by its "AlraTec" title.
			CopyData.Send(User32.FindWindow(null, "AlraTec"), 0, "chat:" + Json(user, port, path, fullDuplex), 1000, false);
		}

		ChatForm Room(string user)
		{
			// SingleOrDefault throws if two visible rooms have the same title, so each test uses
			// different user names.
			Func<ChatForm> room = () => Application.OpenForms.OfType<ChatForm>().SingleOrDefault(x => x.Text == user + "'s room" && x.Visible);
			f.WaitFor(() => room() != null, "the room");
			return f.Ui(room);
		}

		static IEnumerable<Control> All(Control control)
		{
			// Depth-first walk in which each control comes before its children, so OfType also
			// finds controls nested inside panels.
			return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
		}

		static string[] Users(ChatForm form)
		{
			// Reads item texts in display order from the form's only ListView; it throws if there
			// is not exactly one.
			return All(form).OfType<ListView>().Single().Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
		}

		static CheckBox Box(ChatForm form, string text)
		{
			// Matches by prefix, so only the start of a checkbox label has to be given.
			return All(form).OfType<CheckBox>().Single(c => c.Text.StartsWith(text));
		}

		void Until(List<string> heard, string what)
		{
			// Only the latest event counts, so an earlier identical event does not satisfy the
			// wait; the talk test relies on this when "talking dave" repeats.
			f.WaitFor(() => heard.LastOrDefault() == what, what);
		}

		[Fact]
		public void ListItemOpensTheRoomWithItsUsersSortedAndTalkingMarked()
		{
			// Zoe and bob join before the room opens, so both are already present when it first
			// fills its list.
			Join("Zoe", 10401);
			var (bob, _) = Join("bob", 10401);
			// The list loader opens a ChatForm for an item served with this type, whose body is
			// alice's parameters.
			f.Types["room"] = "application/vnd.quadazo.teamtalk5-chat-session-parameters+json";
			f.Pages["room"] = Json("alice", 10401, "/Chat/");
			var list = f.Ui(() => {
				var l = new ListForm(new LinkList("Start", f.Root, new java.util.ArrayList()));
				l.Show();
				l.LoadItem(new Link("", f.Root + "room"));
				return l;
			});
			var form = Room("alice");
			// Sorting ignores case, so "bob" comes before "Zoe" even though 'Z' sorts first
			// ordinally; the user alice herself is not listed.
			Assert.Equal(new[] { "bob", "Zoe" }, f.Ui(() => Users(form)));
			f.Ui(bob.startTalking);
			// A talking user gets a " (talking)" suffix in place, and it goes away when they stop.
			f.WaitFor(() => Users(form).SequenceEqual(new[] { "bob (talking)", "Zoe" }), "bob talking");
			f.Ui(bob.stopTalking);
			f.WaitFor(() => Users(form).SequenceEqual(new[] { "bob", "Zoe" }), "bob quiet");
			f.Ui(() => {
				form.Close();
				list.Close();
			});
		}

		[Fact]
		public void EnterSendsTheTypedTextButNotAnEmptyOneAndTextFromTheRoomIsAnnounced()
		{
			var (bob, heard) = Join("bob", 10402);
			Companion("carol", 10402);
			var form = Room("carol");
			var box = f.Ui(() => All(form).OfType<ChatTextBox>().Single());
			f.Ui(() => box.Focus());
			// Return on the still-empty box is posted first; the final check that heard holds
			// exactly two entries shows that it sent nothing.
			User32.PostMessage(f.Ui(() => box.Handle), WM_KEYDOWN, (int)Keys.Return, 0);
			f.Ui(() => box.Text = "hello");
			User32.PostMessage(f.Ui(() => box.Handle), WM_KEYDOWN, (int)Keys.Return, 0);
			Until(heard, "carol: hello");
			f.Ui(() => bob.sendTextMessageToRoom("hi carol"));
			Until(heard, "bob: hi carol");
			// Waits for both lines, carol's echoed own text and bob's, to appear in the history
			// box before comparing them.
			f.WaitFor(() => All(form).OfType<RichTextBox>().Single().Lines.Length == 2, "bob's message");
			Assert.Equal(new[] { "carol: hello", "bob: hi carol" }, f.Ui(() => All(form).OfType<RichTextBox>().Single().Lines));
			Assert.Equal(new[] { "carol: hello", "bob: hi carol" }, heard);
			// Incoming room text is spoken through the stub, which logs it as an SA_SayEx line.
			Assert.Contains("SA_SayEx 0 0 bob: hi carol", File.ReadAllLines(log));
			f.Ui(form.Close);
		}

		[Fact]
		public void TalkButtonSpaceAndEnterTalkWhileHeldAndLeavingTheWindowStops()
		{
			var (_, heard) = Join("bob", 10403);
			Companion("dave", 10403);
			var form = Room("dave");
			var talk = f.Ui(() => All(form).OfType<ChatTalkButton>().Single().Handle);
			var window = f.Ui(() => form.Handle);
			// The history box gets focus so that the Return case in the loop tests talking from
			// outside the talk button.
			var history = f.Ui(() => {
				var box = All(form).OfType<RichTextBox>().Single();
				box.Focus();
				return box.Handle;
			});
			// Three ways to talk: a mouse press on the button (wParam 1), Space on the button, and
			// Return in the history box. Each must start talking on the down message and stop it
			// on the matching up message.
			foreach (var (target, down, up, key) in new[] { (talk, WM_LBUTTONDOWN, WM_LBUTTONUP, 1), (talk, WM_KEYDOWN, WM_KEYUP, (int)Keys.Space), (history, WM_KEYDOWN, WM_KEYUP, (int)Keys.Return) }) {
				User32.PostMessage(target, down, key, 0);
				Until(heard, "talking dave");
				User32.PostMessage(target, up, key, 0);
				Until(heard, "quiet dave");
			}
			// With the window active, Return starts talking; deactivation must then stop it even
			// though no key-up ever arrives.
			User32.PostMessage(window, WM_ACTIVATE, 1, 0);
			User32.PostMessage(history, WM_KEYDOWN, (int)Keys.Return, 0);
			Until(heard, "talking dave");
			User32.PostMessage(window, WM_ACTIVATE, 0, 0);
			Until(heard, "quiet dave");
			// Three loop pairs plus the activation pair give 8 events, which shows nothing extra
			// was sent.
			Assert.Equal(8, heard.Count);
			f.Ui(form.Close);
		}

		[Fact]
		public void FullDuplexRoomWithHeadphonesHasAMuteBoxThatTalksWhenUnchecked()
		{
			var (_, heard) = Join("bob", 10404, "/Duplex/");
			Companion("erin", 10404, "/Duplex/", true);
			// Answers "Yes" to the question the full-duplex room asks; after that the room talks
			// at once and has no talk button, only the mute box.
			f.Reply("Yes");
			var form = Room("erin");
			Until(heard, "talking erin");
			Assert.Empty(f.Ui(() => All(form).OfType<ChatTalkButton>()));
			var mute = f.Ui(() => Box(form, "Mute my microphone"));
			f.Ui(() => mute.Checked = true);
			Until(heard, "quiet erin");
			f.Ui(() => mute.Checked = false);
			Until(heard, "talking erin");
			f.Ui(form.Close);
		}

		[Fact]
		public void AnnouncementBoxesAreKeptInTheProfileAndReadBackByTheNextRoom()
		{
			// Starts from a profile that has an unknown key "extra" and text announcements turned
			// off.
			File.WriteAllText(settings, "{\"extra\":[1],\"should_announce_text_messages\":false}");
			var (bob, _) = Join("bob", 10405);
			Companion("fred", 10405);
			var form = Room("fred");
			// The come-and-go box is missing from the file, so it keeps its default, checked.
			Assert.True(f.Ui(() => Box(form, "Announce when").Checked));
			Assert.False(f.Ui(() => Box(form, "Announce text").Checked));
			f.Ui(() => bob.sendTextMessageToRoom("unheard"));
			f.WaitFor(() => All(form).OfType<RichTextBox>().Single().Text != "", "bob's message");
			// The log stays empty because text announcements are off, even though bob's message
			// reached the history box.
			Assert.Empty(File.ReadAllLines(log));
			f.Ui(() => Box(form, "Announce when").Checked = false);
			// Changing a box rewrites the whole file with only the two known keys, which drops
			// "extra".
			Assert.Equal("{\"should_announce_come_and_go\":false,\"should_announce_text_messages\":false}", File.ReadAllText(settings));
			f.Ui(form.Close);
			Companion("gina", 10405);
			var next = Room("gina");
			// The next room reads both boxes back as unchecked from the file just written.
			Assert.False(f.Ui(() => Box(next, "Announce when").Checked || Box(next, "Announce text").Checked));
			f.Ui(next.Close);
			// A value that is not a boolean keeps what came before it and the defaults after it.
			File.WriteAllText(settings, "{\"should_announce_come_and_go\":false,\"should_announce_text_messages\":\"no\"}");
			// The file is now read with a string in place of a boolean, and the expected states
			// are checked below.
			Companion("hugo", 10405);
			var last = Room("hugo");
			Assert.False(f.Ui(() => Box(last, "Announce when").Checked));
			Assert.True(f.Ui(() => Box(last, "Announce text").Checked));
			f.Ui(last.Close);
		}

		[Fact]
		public void EscapeOrCtrlWClosesTheRoomAndItsSession()
		{
			var (_, heard) = Join("bob", 10406);
			Companion("hal", 10406);
			var one = Room("hal");
			Companion("ida", 10406);
			var two = Room("ida");
			// Escape sent to the user list closes the room; closing also ends its session, which
			// bob hears as "left hal".
			User32.PostMessage(f.Ui(() => All(one).OfType<ListView>().Single().Handle), WM_KEYDOWN, (int)Keys.Escape, 0);
			Until(heard, "left hal");
			Assert.True(one.IsDisposed);
			// Ctrl+W goes straight to ProcessKey on the UI thread, with no message posted.
			f.Ui(() => two.ProcessKey(Keys.Control | Keys.W));
			Until(heard, "left ida");
			Assert.True(two.IsDisposed);
		}

		[Fact]
		public void RoomWhoseChannelPathIsUnknownReportsTheErrorAndCloses()
		{
			// "/Old/" is a channel path the room cannot find, so opening it fails.
			Companion("kim", 10409, "/Old/");
			// f.Reply presses OK on the dialog and returns its text, which is the reported error.
			Assert.Equal("can't find channel", f.Reply("OK"));
			f.WaitFor(() => !f.Ui(() => Application.OpenForms.OfType<ChatForm>().Any(x => x.Text == "kim's room")), "the room to close");
		}

		[Fact]
		public void UsersAreSortedIgnoringCaseAndEqualNamesKeepTheirOrder()
		{
			Join("bob", 10407);
			Join("Alice", 10407);
			Join("BOB", 10407);
			var (me, _) = Join("me", 10407);
			// The list is built from me's session and leaves out me. "bob" and "BOB" compare equal
			// when case is ignored, so they keep their join order.
			var users = f.Ui(() => ChatUtil.getSortedUserList(me));
			Assert.Equal(new[] { "Alice", "bob", "BOB" }, Enumerable.Range(0, users.size()).Select(i => ((ChatSession.User)users.get(i)).getDisplayName()));
		}

		static java.util.ArrayList Names(params string[] names)
		{
			// UpdateListViewInPlace takes java lists, so names are copied into an ArrayList.
			var list = new java.util.ArrayList();
			foreach (var name in names)
				list.add(name);
			return list;
		}

		[Fact]
		public void UserListIsUpdatedInPlaceAndTheSelectionFollowsItsRow()
		{
			var view = new ListView { MultiSelect = false };
			var form = f.Ui(() => {
				var x = new Form();
				x.Controls.Add(view);
				x.Show();
				// The first update, from an empty list, fills the view with Ann, Bob and Cid.
				ListViewUpdater.UpdateListViewInPlace(view, Names(), Names("Ann", "Bob", "Cid"));
				return x;
			});
			// Keeps Bob's item so the test can check later that the update reused it and did not
			// recreate it.
			var bob = f.Ui(() => view.Items[1]);
			f.Ui(() => {
				view.Items[2].Selected = true;
				// Ann leaves and Dan arrives. Cid is selected at index 2 and should still be
				// selected after it moves to index 1.
				ListViewUpdater.UpdateListViewInPlace(view, Names("Ann", "Bob", "Cid"), Names("Bob", "Cid", "Dan"));
			});
			Assert.Equal(new[] { "Bob", "Cid", "Dan" }, f.Ui(() => view.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray()));
			Assert.Same(bob, f.Ui(() => view.Items[0]));
			Assert.Equal("Cid", f.Ui(() => view.SelectedItems[0].Text));
			// Removing the selected Cid moves the selection to Dan, the row that takes over Cid's
			// index.
			f.Ui(() => ListViewUpdater.UpdateListViewInPlace(view, Names("Bob", "Cid", "Dan"), Names("Bob", "Dan")));
			Assert.Equal("Dan", f.Ui(() => view.SelectedItems[0].Text));
			f.Ui(form.Close);
		}
	}
}
