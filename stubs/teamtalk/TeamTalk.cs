// Stand-in for the TeamTalk 5 SDK's Java API (dk.bearware): an in-process server with a fixed set of channels; no sound, no licence.
using System;
using System.Collections.Generic;

namespace dk.bearware
{
	public class IntPtr
	{
		internal int value;

		public IntPtr()
		{
		}

		public IntPtr(int value)
		{
			this.value = value;
		}

		public int getValue()
		{
			return value;
		}
	}

	public class SoundDevice
	{
		public int nSoundSystem;
	}

	public class User
	{
		public int nUserID, nChannelID, uUserState;
		public string szNickname;

		internal User copy()
		{
			return (User)MemberwiseClone();
		}
	}

	public class TextMessage
	{
		public int nMsgType, nFromUserID, nChannelID;
		public string szMessage;
	}

	public class ClientErrorMsg
	{
		public string szErrorMsg;
	}

	public class AudioConfig
	{
		public bool bEnableAGC;
		public int nGainLevel;
	}

	public class Channel
	{
		public int nChannelID;
		public AudioConfig audiocfg = new AudioConfig();
	}

	public class SpeexDSP
	{
		public bool bEnableAGC;
		public int nGainLevel;

		public SpeexDSP(bool setDefaults)
		{
		}
	}

	public class UserAccount { }
	public class ServerProperties { }
	public class RemoteFile { }
	public class BannedUser { }
	public class DesktopInput { }
	public class MediaFileInfo { }

	public abstract class TeamTalkBase
	{
		// The channels every stand-in server has: path, password, automatic gain control. A channel id is its index + 1.
		static readonly (string path, string password, bool agc)[] channels = { ("/", "", false), ("/Chat/", "", false), ("/Duplex/", "", true), ("/Locked/", "letmein", false) };
		static readonly Dictionary<string, List<TeamTalkBase>> servers = new Dictionary<string, List<TeamTalkBase>>();
		static int lastUserId;

		List<TeamTalkBase> server;
		User me;
		int lastCmdId;
		bool transmitting, activation;
		readonly Queue<Action<events.TeamTalkEventHandler>> queue = new Queue<Action<events.TeamTalkEventHandler>>();

		public static bool setLicenseInformation(string regName, string regKey)
		{
			return false;
		}

		public static bool restartSoundSystem()
		{
			return true;
		}

		public static bool getDefaultSoundDevicesEx(int soundSystem, IntPtr inputDeviceId, IntPtr outputDeviceId)
		{
			inputDeviceId.value = outputDeviceId.value = 0;
			return true;
		}

		public static bool getSoundDevices(java.util.Vector devices)
		{
			// Always adds exactly one device, with nSoundSystem 2, whatever devices the machine
			// has.
			devices.add(new SoundDevice { nSoundSystem = 2 });
			return true;
		}

		public bool initSoundInputDevice(int deviceId)
		{
			return true;
		}

		public bool initSoundOutputDevice(int deviceId)
		{
			return true;
		}

		public bool setSoundInputPreprocess(SpeexDSP dsp)
		{
			return true;
		}

		public bool setVoiceActivationLevel(int level)
		{
			return true;
		}

		public bool setUserMute(int userId, int streamType, bool mute)
		{
			return true;
		}

		public bool connect(string host, int tcpPort, int udpPort, int localTcpPort, int localUdpPort, bool encrypted)
		{
			lock (servers)
			{
				if (server != null)
					return false;
				if (!servers.TryGetValue(host + ":" + tcpPort, out server))
					servers[host + ":" + tcpPort] = server = new List<TeamTalkBase>();
				server.Add(this);
			}
			// Always succeeds at once; onConnectFailed and onConnectionLost are never queued,
			// whereas the SDK reports them for an unreachable or lost server.
			post(h => Array.ForEach(h.connection.ToArray(), l => l.onConnectSuccess()));
			return true;
		}

		public bool disconnect()
		{
			lock (servers)
			{
				leave();
				server?.Remove(this);
				server = null;
				me = null;
			}
			return true;
		}

		public bool closeTeamTalk()
		{
			return disconnect();
		}

		public int doLogin(string nickname, string username, string password)
		{
			if (server == null || me != null)
				return -1;
			// Username and password are ignored, so login never fails, unlike a server that
			// rejects unknown accounts; no onCmdProcessing events are queued either.
			int id = ++lastCmdId;
			lock (servers)
				me = new User { nUserID = ++lastUserId, szNickname = nickname };
			int userId = me.nUserID;
			cmd(l => l.onCmdMyselfLoggedIn(userId, new UserAccount()));
			cmd(l => l.onCmdSuccess(id));
			return id;
		}

		public int getMyUserID()
		{
			return me == null ? 0 : me.nUserID;
		}

		public int getChannelIDFromPath(string path)
		{
			return Array.FindIndex(channels, c => c.path.TrimEnd('/') == path.TrimEnd('/')) + 1;
		}

		public bool getChannel(int channelId, Channel channel)
		{
			if (channelId < 1 || channelId > channels.Length)
				return false;
			channel.nChannelID = channelId;
			channel.audiocfg.bEnableAGC = channels[channelId - 1].agc;
			channel.audiocfg.nGainLevel = channel.audiocfg.bEnableAGC ? 8000 : 0;
			return true;
		}

		public int doJoinChannelByID(int channelId, string password)
		{
			if (me == null)
				return -1;
			int id = ++lastCmdId;
			if (channelId < 1 || channelId > channels.Length)
				return error(id, "Channel not found");
			if (channels[channelId - 1].password != "" && channels[channelId - 1].password != password)
				return error(id, "Incorrect channel password");
			lock (servers)
			{
				leave();
				me.nChannelID = channelId;
				User user = me.copy();
				foreach (TeamTalkBase c in server)
					c.cmd(l => l.onCmdUserJoinedChannel(user));
			}
			cmd(l => l.onCmdSuccess(id));
			return id;
		}

		public bool getChannelUsers(int channelId, User[] users, IntPtr count)
		{
			lock (servers)
			{
				if (server == null)
					return false;
				int n = 0;
				foreach (TeamTalkBase c in server)
					if (c.me != null && c.me.nChannelID == channelId && n < count.value)
						users[n++] = c.me.copy();
				count.value = n;
			}
			return true;
		}

		public bool getUser(int userId, User user)
		{
			lock (servers)
			{
				TeamTalkBase c = server?.Find(s => s.me != null && s.me.nUserID == userId);
				if (c == null)
					return false;
				user.nUserID = userId;
				user.nChannelID = c.me.nChannelID;
				user.uUserState = c.me.uUserState;
				user.szNickname = c.me.szNickname;
			}
			return true;
		}

		public int doTextMessage(TextMessage message)
		{
			if (me == null)
				return -1;
			int id = ++lastCmdId;
			lock (servers)
			{
				// Delivery looks only at nChannelID, so a user-to-user nMsgType still reaches
				// everyone in that channel.
				TextMessage sent = new TextMessage { nMsgType = message.nMsgType, nFromUserID = me.nUserID, nChannelID = message.nChannelID, szMessage = message.szMessage };
				foreach (TeamTalkBase c in server)
					if (c.me != null && c.me.nChannelID == message.nChannelID)
						c.cmd(l => l.onCmdUserTextMessage(sent));
			}
			cmd(l => l.onCmdSuccess(id));
			return id;
		}

		public int doSubscribe(int userId, int subscriptions)
		{
			// Nothing is subscribed and userId is not checked, so success is queued even for an
			// unknown user or when not logged in.
			int id = ++lastCmdId;
			cmd(l => l.onCmdSuccess(id));
			return id;
		}

		public bool enableVoiceTransmission(bool enable)
		{
			transmitting = enable;
			voiceChanged();
			return true;
		}

		public bool enableVoiceActivation(bool enable)
		{
			activation = enable;
			voiceChanged();
			return true;
		}

		void voiceChanged()
		{
			lock (servers)
			{
				// Voice activation alone sets state 1, as if the user were speaking; the SDK sets
				// the voice state only while input is above the activation level.
				int state = transmitting || activation ? 1 : 0;
				if (me == null || me.uUserState == state)
					return;
				me.uUserState = state;
				User user = me.copy();
				foreach (TeamTalkBase c in server)
					if (c.me != null && c.me.nChannelID == user.nChannelID)
						c.post(h => Array.ForEach(h.user.ToArray(), l => l.onUserStateChange(user)));
			}
		}

		void leave()
		{
			if (me == null || me.nChannelID == 0)
				return;
			int channelId = me.nChannelID;
			me.nChannelID = 0;
			User user = me.copy();
			foreach (TeamTalkBase c in server)
				c.cmd(l => l.onCmdUserLeftChannel(channelId, user));
		}

		int error(int id, string message)
		{
			cmd(l => l.onCmdError(id, new ClientErrorMsg { szErrorMsg = message }));
			return id;
		}

		void cmd(Action<events.CommandListener> a)
		{
			post(h => Array.ForEach(h.command.ToArray(), a));
		}

		void post(Action<events.TeamTalkEventHandler> e)
		{
			lock (queue)
				queue.Enqueue(e);
		}

		internal Action<events.TeamTalkEventHandler> next()
		{
			lock (queue)
				return queue.Count == 0 ? null : queue.Dequeue();
		}
	}

	public class TeamTalk5 : TeamTalkBase
	{
		public static void loadLibrary()
		{
		}
	}
}
