// Stand-in for the TeamTalk 5 SDK's Java API (dk.bearware.events): the listener interfaces and the event handler that delivers a client's queued events.
using System.Collections.Generic;

namespace dk.bearware.events
{
	public interface CommandListener
	{
		void onCmdError(int cmdId, ClientErrorMsg errmsg);
		void onCmdSuccess(int cmdId);
		void onCmdProcessing(int cmdId, bool complete);
		void onCmdMyselfLoggedIn(int myUserId, UserAccount useraccount);
		void onCmdMyselfLoggedOut();
		void onCmdMyselfKickedFromChannel();
		void onCmdMyselfKickedFromChannel(User kicker);
		void onCmdUserLoggedIn(User user);
		void onCmdUserLoggedOut(User user);
		void onCmdUserUpdate(User user);
		void onCmdUserJoinedChannel(User user);
		void onCmdUserLeftChannel(int channelId, User user);
		void onCmdUserTextMessage(TextMessage textmessage);
		void onCmdChannelNew(Channel channel);
		void onCmdChannelUpdate(Channel channel);
		void onCmdChannelRemove(Channel channel);
		void onCmdServerUpdate(ServerProperties serverproperties);
		void onCmdFileNew(RemoteFile remotefile);
		void onCmdFileRemove(RemoteFile remotefile);
		void onCmdUserAccount(UserAccount useraccount);
		void onCmdBannedUser(BannedUser banneduser);
	}

	public interface ConnectionListener
	{
		void onConnectSuccess();
		void onConnectFailed();
		void onConnectionLost();
		void onMaxPayloadUpdate(int payloadSize);
	}

	public interface UserListener
	{
		void onUserStateChange(User user);
		void onUserVideoCapture(int userId, int streamId);
		void onUserMediaFileVideo(int userId, int streamId);
		void onUserDesktopWindow(int userId, int streamId);
		void onUserDesktopCursor(int userId, DesktopInput desktopinput);
		void onUserRecordMediaFile(int userId, MediaFileInfo mediafileinfo);
		void onUserAudioBlock(int userId, int streamType);
	}

	public class TeamTalkEventHandler
	{
		internal readonly List<CommandListener> command = new List<CommandListener>();
		internal readonly List<ConnectionListener> connection = new List<ConnectionListener>();
		internal readonly List<UserListener> user = new List<UserListener>();

		public void addCommandListener(CommandListener l) { command.Add(l); }
		public void removeCommandListener(CommandListener l) { command.Remove(l); }
		public void addConnectionListener(ConnectionListener l) { connection.Add(l); }
		public void removeConnectionListener(ConnectionListener l) { connection.Remove(l); }
		public void addUserListener(UserListener l) { user.Add(l); }
		public void removeUserListener(UserListener l) { user.Remove(l); }

		// Delivers the client's next queued event, if any; the stand-in never waits.
		public bool processEvent(TeamTalkBase client, int timeoutMs)
		{
			// timeoutMs goes unused here, whereas the SDK's handler waits up to that many
			// milliseconds for the client's next message.
			System.Action<TeamTalkEventHandler> e = client.next();
			if (e == null)
				return false;
			e(this);
			return true;
		}
	}
}
