/*
 * Tests TeamTalkChatSession directly, without the UI, using sessions from
 * TeamTalkChatSession.Factory that share one manual Scheduler. Delayed calls are only queued, and
 * RunDue runs the batch that is due at that moment, so each test chooses when pending work runs
 * and can count what remains. Recorder turns every listener callback except user updates into a
 * string, so the order of events can be compared exactly. Sessions opened on the same port within
 * a test see each other.
 */
using System.Collections.Generic;
using System.Linq;
using com.quadazo.apptoolkit.shared.chat;
using com.quadazo.apptoolkit.shared.json.stream;
using com.quadazo.apptoolkit.shared.mainloop;
using com.quadazo.apptoolkit.shared.util;
using com.quadazo.apptoolkit.teamtalk;
using Xunit;

namespace Tests
{
	public class ChatSessionTests
	{
		// Runs the due calls when the test says so, as a message loop would.
		class Scheduler : DelayedCallScheduler
		{
			readonly List<java.lang.Runnable> due = new List<java.lang.Runnable>();

			public int Pending { get { return due.Count; } }

			/// <summary>
			/// Ignores the delay, so every call becomes due at the next RunDue. Canceling removes
			/// the call from the queue.
			/// </summary>
			public Cancelable callAfterDelay(int delayMs, java.lang.Runnable r)
			{
				due.Add(r);
				return new Call(() => due.Remove(r));
			}

			public void RunDue()
			{
				// Takes a snapshot and clears the queue first, so calls scheduled while the batch
				// runs wait for the next RunDue, and Pending then counts only those.
				var now = due.ToArray();
				due.Clear();
				foreach (var r in now)
					r.run();
			}

			class Call : Cancelable
			{
				readonly System.Action cancelAction;
				public Call(System.Action a) { cancelAction = a; }
				public void cancel() { cancelAction(); }
			}
		}

		class Recorder : ChatSession.Listener
		{
			public readonly List<string> Events = new List<string>();
			/// <summary>
			/// Runs after a text event has been recorded, so a test can act from inside the
			/// callback.
			/// </summary>
			public System.Action OnText = () => { };
			public void onError(string message) { Events.Add("error " + message); }
			public void onOpen() { Events.Add("open"); }
			public void onUserJoin(ChatSession.User u) { Events.Add("join " + u.getDisplayName()); }
			public void onUserLeave(ChatSession.User u) { Events.Add("leave " + u.getDisplayName()); }
			public void onUserUpdate(ChatSession.User u) { }
			public void onUserStartTalking(ChatSession.User u) { Events.Add("talking " + u.getDisplayName()); }
			public void onUserStopTalking(ChatSession.User u) { Events.Add("quiet " + u.getDisplayName()); }
			public void onTextMessageFromRoom(ChatSession.TextMessage m) { Events.Add(m.getSender().getDisplayName() + ": " + m.getMessage()); OnText(); }
		}

		readonly Scheduler scheduler = new Scheduler();

		(ChatSession, Recorder) Open(string name, int port, string path, string password)
		{
			var factory = new TeamTalkChatSession.Factory(scheduler, 2);
			// The username and password are JSON null, and the channel password is the one given.
			var json = "{\"host\":\"chat.example\",\"tcp_port\":" + port + ",\"udp_port\":" + port + ",\"user_display_name\":\"" + name
				+ "\",\"username\":null,\"password\":null,\"channel_path\":\"" + path + "\",\"channel_password\":\"" + password + "\",\"room_name\":\"Room\"}";
			var session = factory.newChatSession(factory.chatSessionParametersFromJson(new NonBufferedJsonReader(json)));
			var recorder = new Recorder();
			session.addListener(recorder);
			session.open();
			return (session, recorder);
		}

		[Fact]
		public void RoomListsUsersEchoesTextAndShowsTalking()
		{
			var (ann, annEvents) = Open("Ann", 10333, "/Chat/", "");
			var (bob, bobEvents) = Open("Bob", 10333, "/Chat/", "");
			// On open, Bob gets only "open" and no join events; his user list holds Ann but not
			// himself.
			Assert.Equal("open", bobEvents.Events.Single());
			Assert.Equal(new[] { "Ann" }, bob.getUsers().Cast<ChatSession.User>().Select(u => u.getDisplayName()));

			ann.sendTextMessageToRoom("hello");
			ann.startTalking();
			// Both actions were queued before this run, and their events arrive in the order they
			// were sent.
			scheduler.RunDue();
			// Ann hears Bob join and her own text echoed back, but not her own talking.
			Assert.Equal(new[] { "open", "join Bob", "Ann: hello" }, annEvents.Events);
			Assert.Equal(new[] { "open", "Ann: hello", "talking Ann" }, bobEvents.Events);
			ann.Dispose();
			bob.Dispose();
		}

		[Fact]
		public void TextFromASenderWhoHasLeftIsSkippedAndTheLeaveStillArrives()
		{
			var (ann, annEvents) = Open("Ann", 10335, "/Chat/", "");
			var (bob, _) = Open("Bob", 10335, "/Chat/", "");
			// Bob sends and leaves before anything runs, so Ann gets the leave but not the text,
			// because its sender is already gone.
			bob.sendTextMessageToRoom("bye");
			bob.Dispose();
			scheduler.RunDue();
			Assert.Equal(new[] { "open", "join Bob", "leave Bob" }, annEvents.Events);
			ann.Dispose();
		}

		[Fact]
		public void ClosingFromAListenerStopsThePolling()
		{
			var (ann, annEvents) = Open("Ann", 10336, "/Chat/", "");
			// Disposes Ann from inside her own text callback.
			annEvents.OnText = ann.Dispose;
			ann.sendTextMessageToRoom("bye");
			scheduler.RunDue();
			Assert.Equal(new[] { "open", "Ann: bye" }, annEvents.Events);
			// Nothing is left queued, so disposing during the run also canceled the poll that
			// would otherwise have been scheduled again.
			Assert.Equal(0, scheduler.Pending);
		}

		[Fact]
		public void WrongChannelPasswordReportsTheError()
		{
			var (session, events) = Open("Ann", 10334, "/Locked/", "guess");
			// The error arrives during open itself, with no RunDue and no "open" event, and the
			// session is left closed.
			Assert.Equal(new[] { "error Incorrect channel password" }, events.Events);
			Assert.False(session.isOpen());
			session.Dispose();
		}
	}
}
