/*
 * Connects to a TeamTalk 5 server and presents one channel as a ChatSession: its users, who is
 * talking, room text messages and the local user's voice transmission. The constructor loads the
 * library, creates the client, registers this object with the event handler and picks sound
 * devices. open() then prepares the devices, starts connecting and begins polling. Each poll
 * drains the event handler, which calls back into the command, connection and user methods here.
 * Connect success leads to login and then to joining the channel, each command's result reaching a
 * CommandCallback kept under its command id. Connection failures retry after one second, and
 * close() stops both timers.
 */
using com.quadazo.apptoolkit.shared.chat;
using com.quadazo.apptoolkit.shared.json;
using com.quadazo.apptoolkit.shared.json.stream;
using com.quadazo.apptoolkit.shared.mainloop;
using com.quadazo.apptoolkit.shared.util;
using dk.bearware;
using dk.bearware.events;
using java.util;

namespace com.quadazo.apptoolkit.teamtalk {

	/// <summary>
	/// The three listener interfaces are registered with mEventHandler in the constructor and
	/// removed again in close(); their callbacks only run from inside poll().
	/// </summary>
	public sealed class TeamTalkChatSession : ChatSession, CommandListener, ConnectionListener, UserListener {
		/// <summary>
		/// Throws RuntimeException when the default devices for soundSystem can't be fetched, so a
		/// session is never built without device ids.
		/// </summary>
		public TeamTalkChatSession(Parameters parameters, DelayedCallScheduler scheduler, int soundSystem) {
			mParameters = parameters;
			mScheduler = scheduler;
			
			TeamTalk5.loadLibrary();
			TeamTalkBase.setLicenseInformation("Quadazo", "LICENSE_KEY_PLACEHOLDER");
			
			mClient = new TeamTalk5();
			
			mEventHandler = new TeamTalkEventHandler();
			mEventHandler.addCommandListener(this);
			mEventHandler.addConnectionListener(this);
			mEventHandler.addUserListener(this);
			
			TeamTalkBase.restartSoundSystem();
			
			// These IntPtr objects act as out-parameters: the call fills them and getValue() reads
			// the results back.
			IntPtr inputDeviceId = new IntPtr();
			IntPtr outputDeviceId = new IntPtr();
			if (!TeamTalkBase.getDefaultSoundDevicesEx(soundSystem, inputDeviceId, outputDeviceId)) {
				throw new java.lang.RuntimeException("can't get default sound devices");
			}
			
			mDefaultSoundInputDeviceId = inputDeviceId.getValue();
			mDefaultSoundOutputDeviceId = outputDeviceId.getValue();
			
			{
				// When at least two devices exist and the second reports sound system 8, both
				// device ids are forced to 1 and the flag is set that onJoinSuccess checks later.
				Vector devices = new Vector();
				TeamTalkBase.getSoundDevices(devices);
				if (devices.size() >= 2 && ((SoundDevice)devices.elementAt(1)).nSoundSystem == 8) {
					mDefaultSoundInputDeviceId = mDefaultSoundOutputDeviceId = 1;
					mIOSVolumeWorkAround = true;
				}
			}
			
			// Voice activation starts off, matching mTTVoiceActivationEnabled = false, so the
			// mirror flags agree with the client from the start.
			mClient.enableVoiceActivation(false);
		}
		
		public void addListener(ChatSession.Listener listener) {
			mListeners.add(listener);
		}
		
		public void removeListener(ChatSession.Listener listener) {
			mListeners.remove(listener);
		}
		
		public bool isFullDuplexSupported() {
			return mParameters.isFullDuplex();
		}
		
		public bool isFullDuplexEnabled() {
			return mFullDuplexEnabled;
		}
		
		/// <summary>
		/// Throws IllegalStateException unless the parameters allow full duplex. Enabling starts
		/// talking. Disabling stops talking only if full duplex was on before, so turning it off
		/// while it was already off leaves a push-to-talk in progress alone.
		/// </summary>
		public void setFullDuplexEnabled(bool enabled) {
			if (!isFullDuplexSupported()) {
				throw new java.lang.IllegalStateException();
			}
			
			bool oldFullDuplexEnabled = mFullDuplexEnabled;
			mFullDuplexEnabled = enabled;
			
			if (enabled) {
				startTalking();
			} else if (oldFullDuplexEnabled) {
				stopTalking();
			}
		}
		
		public string getRoomName() {
			return mParameters.getRoomName();
		}
		
		/// <summary>
		/// The input device is initialised only when its id is not negative, while the output
		/// device is required. The first poll() starts the 100 ms polling cycle, and listeners get
		/// onOpen only later, once the channel has been joined.
		/// </summary>
		public void open() {
			if (mDefaultSoundInputDeviceId >= 0) {
				if (!mClient.initSoundInputDevice(mDefaultSoundInputDeviceId)) {
					throw new java.lang.RuntimeException("can't initialize sound input device");
				}
			}
			
			if (!mClient.initSoundOutputDevice(mDefaultSoundOutputDeviceId)) {
				throw new java.lang.RuntimeException("can't initialize sound output device");
			}
			
			connect();
			poll();
		}
		
		public bool isOpen() {
			return mOpen;
		}
		
		/// <summary>
		/// Returns the live values view of mUsers, which never holds the local user.
		/// </summary>
		public java.lang.Iterable getUsers() {
			return mUsers.values();
		}
		
		public bool isVoiceInputAvailable() {
			return mDefaultSoundInputDeviceId >= 0;
		}
		
		public bool isTalking() {
			return mTalking;
		}
		
		/// <summary>
		/// Does nothing without an input device or when already talking. Before the session is
		/// open, updateVoiceTransmissionStates returns early, but mTalking stays set, so
		/// onJoinSuccess applies it once the channel is joined.
		/// </summary>
		public void startTalking() {
			if (!isVoiceInputAvailable()) {
				return;
			}
			
			if (mTalking) {
				return;
			}
			mTalking = true;
			
			updateVoiceTransmissionStates();
		}
		
		public void stopTalking() {
			if (!mTalking) {
				return;
			}
			mTalking = false;
			
			updateVoiceTransmissionStates();
		}
		
		/// <summary>
		/// Sends a message of type 2 to mChannelId, the same type onCmdUserTextMessage accepts;
		/// before login finds the channel, mChannelId is still -1.
		/// </summary>
		public void sendTextMessageToRoom(string message) {
			dk.bearware.TextMessage textMessage = new dk.bearware.TextMessage();
			textMessage.nMsgType = 2;
			textMessage.nChannelID = mChannelId;
			textMessage.szMessage = message;
			
			mClient.doTextMessage(textMessage);
		}
		
		/// <summary>
		/// The callback is removed before it is invoked, so each one runs at most once. Command ids
		/// never registered through addPendingCommand, such as those of text messages or
		/// doSubscribe, are ignored.
		/// </summary>
		public void onCmdError(int cmdId, ClientErrorMsg errorMessage) {
			if (mPendingCommands.containsKey(java.lang.Integer.valueOf(cmdId))) {
				CommandCallback callback = (CommandCallback)mPendingCommands.get(java.lang.Integer.valueOf(cmdId));
				mPendingCommands.remove(java.lang.Integer.valueOf(cmdId));
				
				callback.onError(errorMessage);
			}
		}
		
		/// <summary>
		/// Same lookup-and-remove pattern as onCmdError; success of the login command leads to
		/// onLoginSuccess, and success of the join command to onJoinSuccess.
		/// </summary>
		public void onCmdSuccess(int cmdId) {
			if (mPendingCommands.containsKey(java.lang.Integer.valueOf(cmdId))) {
				CommandCallback callback = (CommandCallback)mPendingCommands.get(java.lang.Integer.valueOf(cmdId));
				mPendingCommands.remove(java.lang.Integer.valueOf(cmdId));
				
				callback.onSuccess();
			}
		}

		public void onCmdProcessing(int cmdId, bool complete) {
		}

		public void onCmdMyselfLoggedIn(int userId, UserAccount userAccount) {
		}

		public void onCmdMyselfLoggedOut() {
		}

		public void onCmdMyselfKickedFromChannel() {
		}
		
		public void onCmdMyselfKickedFromChannel(dk.bearware.User kicker) {
		}

		public void onCmdUserLoggedIn(dk.bearware.User user) {
		}

		public void onCmdUserLoggedOut(dk.bearware.User user) {
		}

		public void onCmdUserUpdate(dk.bearware.User user) {
		}

		/// <summary>
		/// Joins are ignored for the local user, before the channel is known (mChannelId == -1) and
		/// for other channels. An id already in mUsers is reported as an update rather than a join.
		/// </summary>
		public void onCmdUserJoinedChannel(dk.bearware.User user) {
			if (user.nUserID == mUserId) {
				return;
			}
			
			if (mChannelId == -1 || user.nChannelID != mChannelId) {
				return;
			}
			
			UserAdapter userAdapter = new UserAdapter(user);
			
			bool isUpdate = mUsers.containsKey(java.lang.Integer.valueOf(user.nUserID));
			mUsers.put(java.lang.Integer.valueOf(user.nUserID), userAdapter);
			if (isUpdate) {
				java.util.Iterator iterator = mListeners.iterator();
				while (iterator.hasNext()) {
					ChatSession.Listener listener = (ChatSession.Listener)iterator.next();
					listener.onUserUpdate(userAdapter);
				}
			} else {
				java.util.Iterator iterator = mListeners.iterator();
				while (iterator.hasNext()) {
					ChatSession.Listener listener = (ChatSession.Listener)iterator.next();
					listener.onUserJoin(userAdapter);
				}
			}
			
			// Bit 1 of uUserState is the same bit UserAdapter.isTalking reads; a user who joins
			// while it is set gets onUserStartTalking right after the join.
			if ((user.uUserState & 1) != 0) {
				mTalkingUsers.add(java.lang.Integer.valueOf(user.nUserID));
				
				java.util.Iterator iterator = mListeners.iterator();
				while (iterator.hasNext()) {
					ChatSession.Listener listener = (ChatSession.Listener)iterator.next();
					listener.onUserStartTalking(userAdapter);
				}
			}
		}

		/// <summary>
		/// Only users tracked in mUsers produce events. A talking user first gets onUserStopTalking
		/// and then onUserLeave, so listeners never see a departed user still marked as talking.
		/// </summary>
		public void onCmdUserLeftChannel(int channelId, dk.bearware.User user) {
			if (channelId != mChannelId) {
				return;
			}
			
			if (user.nUserID == mUserId) {
				return;
			}
			
			if (!mUsers.containsKey(java.lang.Integer.valueOf(user.nUserID))) {
				return;
			}
			
			// The new adapter compares equal to the stored one because UserAdapter equality uses
			// only the user id.
			UserAdapter userAdapter = new UserAdapter(user);
			
			if (mTalkingUsers.contains(java.lang.Integer.valueOf(user.nUserID))) {
				mTalkingUsers.remove(java.lang.Integer.valueOf(user.nUserID));
				
				java.util.Iterator stopIterator = mListeners.iterator();
				while (stopIterator.hasNext()) {
					ChatSession.Listener listener = (ChatSession.Listener)stopIterator.next();
					listener.onUserStopTalking(userAdapter);
				}
			}
			
			mUsers.remove(java.lang.Integer.valueOf(user.nUserID));
			java.util.Iterator iterator = mListeners.iterator();
			while (iterator.hasNext()) {
				ChatSession.Listener listener = (ChatSession.Listener)iterator.next();
				listener.onUserLeave(userAdapter);
			}
		}

		public void onCmdUserTextMessage(dk.bearware.TextMessage ttTextMessage) {
			if (ttTextMessage.nMsgType == 2) {
				// Creating the adapter looks up the sender and throws if the sender is unknown, e.g.
				// already logged out; such a message is skipped so poll() goes on.
				TextMessageAdapter textMessageAdapter;
				try {
					textMessageAdapter = new TextMessageAdapter(mClient, ttTextMessage);
				} catch (java.lang.RuntimeException) {
					return;
				}
				java.util.Iterator iterator = mListeners.iterator();
				while (iterator.hasNext()) {
					ChatSession.Listener listener = (ChatSession.Listener)iterator.next();
					listener.onTextMessageFromRoom(textMessageAdapter);
				}
			}
		}

		public void onCmdChannelNew(Channel channel) {
		}

		/// <summary>
		/// Re-applies the AGC settings only when the updated channel is the joined one.
		/// </summary>
		public void onCmdChannelUpdate(Channel channel) {
			if (channel.nChannelID == mChannelId) {
				updateInputPreprocess(channel);
			}
		}

		public void onCmdChannelRemove(Channel channel) {
		}

		public void onCmdServerUpdate(ServerProperties serverProperties) {
		}

		public void onCmdFileNew(RemoteFile remoteFile) {
		}

		public void onCmdFileRemove(RemoteFile remoteFile) {
		}

		public void onCmdUserAccount(UserAccount userAccount) {
		}

		public void onCmdBannedUser(dk.bearware.BannedUser bannedUser) {
		}

		/// <summary>
		/// The login result comes back through onCmdSuccess or onCmdError, which find the
		/// LoginCallback by the returned command id.
		/// </summary>
		public void onConnectSuccess() {
			int commandId = mClient.doLogin(mParameters.getUserDisplayName(), mParameters.getUsername(), mParameters.getPassword());
			addPendingCommand(commandId, new LoginCallback(this));
		}

		/// <summary>
		/// Disconnects before scheduling the retry, so the next connect() starts from a
		/// disconnected client.
		/// </summary>
		public void onConnectFailed() {
			mClient.disconnect();
			scheduleReconnect();
		}

		public void onConnectionLost() {
			mClient.disconnect();
			scheduleReconnect();
		}

		public void onMaxPayloadUpdate(int payloadSize) {
		}

		/// <summary>
		/// Only users already in mUsers are handled. The stored adapter is replaced and
		/// onUserUpdate always fires. mTalkingUsers then makes start/stop events fire only on a
		/// change: two updates in a row with the talking bit set give one onUserStartTalking.
		/// </summary>
		public void onUserStateChange(dk.bearware.User user) {
			if (user.nUserID == mUserId) {
				return;
			}
			if (!mUsers.containsKey(java.lang.Integer.valueOf(user.nUserID))) {
				return;
			}
			
			UserAdapter userAdapter = new UserAdapter(user);
			mUsers.put(java.lang.Integer.valueOf(user.nUserID), userAdapter);
			
			java.util.Iterator iterator = mListeners.iterator();
			while (iterator.hasNext()) {
				ChatSession.Listener listener = (ChatSession.Listener)iterator.next();
				listener.onUserUpdate(userAdapter);
			}
			
			bool talking = (user.uUserState & 1) != 0;
			if (talking && !mTalkingUsers.contains(java.lang.Integer.valueOf(user.nUserID))) {
				mTalkingUsers.add(java.lang.Integer.valueOf(user.nUserID));
				
				java.util.Iterator iterator2 = mListeners.iterator();
				while (iterator2.hasNext()) {
					ChatSession.Listener listener = (ChatSession.Listener)iterator2.next();
					listener.onUserStartTalking(userAdapter);
				}
			} else if (!talking && mTalkingUsers.contains(java.lang.Integer.valueOf(user.nUserID))) {
				mTalkingUsers.remove(java.lang.Integer.valueOf(user.nUserID));
				
				java.util.Iterator iterator2 = mListeners.iterator();
				while (iterator2.hasNext()) {
					ChatSession.Listener listener = (ChatSession.Listener)iterator2.next();
					listener.onUserStopTalking(userAdapter);
				}
			}
		}

		public void onUserVideoCapture(int userId, int streamId) {
		}

		public void onUserMediaFileVideo(int userId, int streamId) {
		}

		public void onUserDesktopWindow(int userId, int streamId) {
		}

		public void onUserDesktopCursor(int userId, DesktopInput desktopInput) {
		}

		public void onUserRecordMediaFile(int userId, MediaFileInfo mediaFileInfo) {
		}

		public void onUserAudioBlock(int userId, int streamType) {
		}
		
		/// <summary>
		/// Clears mOpen and cancels both timers before removing listeners and closing the client,
		/// so no poll or reconnect runs against the closed client; mClosed stops a running poll
		/// from scheduling the next one.
		/// </summary>
		public void close() {
			mOpen = false;
			mClosed = true;
			
			cancelReconnect();
			cancelPoll();
			
			mEventHandler.removeUserListener(this);
			mEventHandler.removeConnectionListener(this);
			mEventHandler.removeCommandListener(this);
			mClient.closeTeamTalk();
		}
		
		void System.IDisposable.Dispose() {
			close();
		}
		
		/// <summary>
		/// Cancels any pending reconnect so only one timer exists. A connect() call that fails at
		/// once takes the same retry path as onConnectFailed.
		/// </summary>
		private void connect() {
			cancelReconnect();
			
			if (!mClient.connect(mParameters.getHost(), mParameters.getTcpPort(), mParameters.getUdpPort(), 0, 0, false)) {
				mClient.disconnect();
				scheduleReconnect();
			}
		}
		
		/// <summary>
		/// mUserId, recorded here, is what the user event handlers compare against to skip the
		/// local user.
		/// </summary>
		private void onLoginSuccess() {
			mUserId = mClient.getMyUserID();
			// Channel ids are only valid when greater than 0; a missing path is reported to the
			// listeners as a join error instead of joining.
			mChannelId = mClient.getChannelIDFromPath(mParameters.getChannelPath());
			if (mChannelId <= 0) {
				ClientErrorMsg errorMessage = new ClientErrorMsg();
				errorMessage.szErrorMsg = "can't find channel";
				onJoinError(errorMessage);
				return;
			}
			
			int commandId = mClient.doJoinChannelByID(mChannelId, mParameters.getChannelPassword());
			addPendingCommand(commandId, new JoinChannelCallback(this));
		}
		
		/// <summary>
		/// The error text is passed on without NUL characters, and no reconnect is scheduled, so
		/// the session stays connected but not logged in.
		/// </summary>
		private void onLoginError(ClientErrorMsg errorMessage) {
			java.util.Iterator iterator = mListeners.iterator();
			while (iterator.hasNext()) {
				ChatSession.Listener listener = (ChatSession.Listener)iterator.next();
				listener.onError(cleanTTString(errorMessage.szErrorMsg));
			}
		}
		
		/// <summary>
		/// Runs inside poll() through onCmdSuccess, so any RuntimeException thrown here propagates
		/// out of poll().
		/// </summary>
		private void onJoinSuccess() {
			Channel channel = new Channel();
			if (!mClient.getChannel(mChannelId, channel)) {
				throw new java.lang.RuntimeException("couldn't get channel properties");
			}
			updateInputPreprocess(channel);
			
			// userCount goes in holding the array's capacity (1000) and comes back as the number
			// of entries filled, which bounds the loop.
			dk.bearware.User[] users = new dk.bearware.User[1000];
			IntPtr userCount = new IntPtr(users.Length);
			if (!mClient.getChannelUsers(mChannelId, users, userCount)) {
				throw new java.lang.RuntimeException("couldn't get channel users");
			}
			for (int i = 0; i < userCount.getValue(); ++i) {
				dk.bearware.User user = users[i];
				if (user.nUserID == mUserId) { //We're already checking our user id while handling the join events
					continue;
				}
				
				// The initial channel roster is stored without listener events; listeners learn
				// about it through getUsers() after onOpen.
				mUsers.put(java.lang.Integer.valueOf(user.nUserID), new UserAdapter(user));
				if ((user.uUserState & 1) != 0) {
					mTalkingUsers.add(java.lang.Integer.valueOf(user.nUserID));
				}
			}
		
			
			// mOpen must be set before updateVoiceTransmissionStates, which returns early while
			// the session is closed; a startTalking() call made before the join takes effect here.
			mOpen = true;
			
			updateVoiceTransmissionStates();
			
			if (mIOSVolumeWorkAround) {
				// Necessary workaround for getting correct volume on iOS
				mClient.setUserMute(mUserId, 1, true);
				mClient.doSubscribe(mUserId, 16);
			}
			
			// onOpen comes last, so listeners that call getUsers() or isOpen() inside it already
			// see the joined channel.
			java.util.Iterator iterator = mListeners.iterator();
			while (iterator.hasNext()) {
				ChatSession.Listener listener = (ChatSession.Listener)iterator.next();
				listener.onOpen();
			}
		}

		/// <summary>
		/// Also reached from onLoginSuccess when the channel path can't be resolved, with the
		/// message "can't find channel".
		/// </summary>
		private void onJoinError(ClientErrorMsg errorMessage) {
			java.util.Iterator iterator = mListeners.iterator();
			while (iterator.hasNext()) {
				ChatSession.Listener listener = (ChatSession.Listener)iterator.next();
				listener.onError(cleanTTString(errorMessage.szErrorMsg));
			}
		}
		
		/// <summary>
		/// Handles every queued event without waiting (timeout 0), then, unless a listener closed
		/// the session meanwhile, schedules the next pass in 100 ms.
		/// </summary>
		private void poll() {
			while (mEventHandler.processEvent(mClient, 0)) {
			}
			if (!mClosed) {
				schedulePoll();
			}
		}
		
		/// <summary>
		/// Clearing the field makes a second call harmless.
		/// </summary>
		private void cancelPoll() {
			if (mPollCancelable != null) {
				mPollCancelable.cancel();
				mPollCancelable = null;
			}
		}
		
		/// <summary>
		/// Cancels first so at most one poll is pending at any time.
		/// </summary>
		private void schedulePoll() {
			cancelPoll();
			
			mPollCancelable = mScheduler.callAfterDelay(100, new PollRunnable(this));
		}
		
		private void cancelReconnect() {
			if (mReconnectCancelable != null) {
				mReconnectCancelable.cancel();
				mReconnectCancelable = null;
			}
		}
		
		/// <summary>
		/// Retries after 1000 ms: a failure at time t leads to connect() at t + 1000 ms, and a
		/// further failure schedules again, with no limit on attempts.
		/// </summary>
		private void scheduleReconnect() {
			cancelReconnect();
			
			mReconnectCancelable = mScheduler.callAfterDelay(1000, new ReconnectRunnable(this));
		}
		
		/// <summary>
		/// A non-positive id from doLogin or doJoinChannelByID throws IllegalArgumentException, so
		/// the callback is never stored under an id the server can't answer.
		/// </summary>
		private void addPendingCommand(int commandId, CommandCallback callback) {
			if (commandId <= 0) {
				throw new java.lang.IllegalArgumentException();
			}
			
			if (callback == null) {
				throw new java.lang.IllegalArgumentException();
			}
			
			mPendingCommands.put(java.lang.Integer.valueOf(commandId), callback);
		}
		
		/// <summary>
		/// Builds a fresh SpeexDSP config. With channel AGC on, it copies the channel's gain level;
		/// otherwise AGC is turned off. Throws if the client rejects the config.
		/// </summary>
		private void updateInputPreprocess(Channel channel) {
			SpeexDSP inputPreprocess = new SpeexDSP(true);
			if (channel.audiocfg.bEnableAGC) { // Using channel's AGC settings
				java.lang.System.@out.println("turned on AGC");
				inputPreprocess.bEnableAGC = true;
				inputPreprocess.nGainLevel = channel.audiocfg.nGainLevel;
			} else { // No AGC
				inputPreprocess.bEnableAGC = false;
			}
			if (!mClient.setSoundInputPreprocess(inputPreprocess)) {
				throw new java.lang.RuntimeException("couldn't set input preprocessing config");
			}
		}
		
		/// <summary>
		/// mTTVoiceTransmissionEnabled and mTTVoiceActivationEnabled mirror what was last set on
		/// the client, so client calls happen only on changes. Not talking turns both off. Talking
		/// with full duplex on and voice activation allowed uses activation only. Any other talking
		/// case uses transmission only. Example: full duplex enabled with
		/// is_voice_activation_enabled true turns transmission off and activation on at the
		/// configured level.
		/// </summary>
		private void updateVoiceTransmissionStates() {
			if (!isOpen()) {
				return;
			}
			
			bool useVoiceActivation = mFullDuplexEnabled && mParameters.isVoiceActivationEnabled();

			if (mTalking) {
				if (useVoiceActivation) {
					if (mTTVoiceTransmissionEnabled) {
						mClient.enableVoiceTransmission(false);
						mTTVoiceTransmissionEnabled = false;
					}

					if (!mTTVoiceActivationEnabled) {
						mClient.enableVoiceActivation(true);
						// The level is set only when activation is switched on, and it comes from
						// the immutable parameters.
						mClient.setVoiceActivationLevel(mParameters.getVoiceActivationLevel());
						
						mTTVoiceActivationEnabled = true;
					}
				} else {
					if (mTTVoiceActivationEnabled) {
						mClient.enableVoiceActivation(false);
						mTTVoiceActivationEnabled = false;
					}

					if (!mTTVoiceTransmissionEnabled) {
						if (!mClient.enableVoiceTransmission(true)) {
							throw new java.lang.RuntimeException("can't enable voice transmission");
						}
						mTTVoiceTransmissionEnabled = true;
					}
				}
			} else {
				if (mTTVoiceTransmissionEnabled) {
					mClient.enableVoiceTransmission(false);
					mTTVoiceTransmissionEnabled = false;
				}
				
				if (mTTVoiceActivationEnabled) {
					mClient.enableVoiceActivation(false);
					mTTVoiceActivationEnabled = false;
				}
			}
		}
		
		/// <summary>
		/// Removes every NUL character, so "abc\0\0" becomes "abc".
		/// </summary>
		private static string cleanTTString(string s) {
			return s.Replace("\0", "");
		}

		/// <summary>
		/// Clears mPollCancelable before polling, so the cancelPoll inside schedulePoll doesn't
		/// cancel the run already in progress.
		/// </summary>
		private sealed class PollRunnable : java.lang.Runnable {
			internal PollRunnable(TeamTalkChatSession session) {
				mSession = session;
			}
			
			public void run() {
				mSession.mPollCancelable = null;
				
				mSession.poll();
			}
			
			private readonly TeamTalkChatSession mSession;
		}
		
		/// <summary>
		/// Clears mReconnectCancelable first, for the same reason as PollRunnable, before connect()
		/// cancels and reschedules.
		/// </summary>
		private sealed class ReconnectRunnable : java.lang.Runnable {
			internal ReconnectRunnable(TeamTalkChatSession session) {
				mSession = session;
			}
			
			public void run() {
				mSession.mReconnectCancelable = null;
				
				mSession.connect();
			}
			
			private readonly TeamTalkChatSession mSession;
		}
		
		/// <summary>
		/// Connects one login command's result to onLoginSuccess or onLoginError.
		/// </summary>
		private sealed class LoginCallback : CommandCallback {
			internal LoginCallback(TeamTalkChatSession session) {
				mSession = session;
			}
			
			public void onSuccess() {
				mSession.onLoginSuccess();
			}
			
			public void onError(ClientErrorMsg errorMessage) {
				mSession.onLoginError(errorMessage);
			}
			
			private readonly TeamTalkChatSession mSession;
		}
		
		/// <summary>
		/// Connects the join command's result to onJoinSuccess or onJoinError.
		/// </summary>
		private sealed class JoinChannelCallback : CommandCallback {
			internal JoinChannelCallback(TeamTalkChatSession session) {
				mSession = session;
			}
			
			public void onSuccess() {
				mSession.onJoinSuccess();
			}

			public void onError(ClientErrorMsg errorMessage) {
				mSession.onJoinError(errorMessage);
			}
			
			private readonly TeamTalkChatSession mSession;
		}

		/// <summary>
		/// Gives every session it creates the same scheduler and sound system value.
		/// </summary>
		public sealed class Factory : ChatSession.Factory {
			public Factory(DelayedCallScheduler scheduler, int soundSystem) {
				mScheduler = scheduler;
				mSoundSystem = soundSystem;
			}
			
			public string getChatSessionParametersJsonMimeType() {
				return "application/vnd.quadazo.teamtalk5-chat-session-parameters+json";
			}
			
			public ChatSession.Parameters chatSessionParametersFromJson(JsonReader @in) {
				return Parameters.fromJson(@in);
			}

			/// <summary>
			/// Casts to this class's Parameters, so parameters from another ChatSession
			/// implementation fail with an invalid cast.
			/// </summary>
			public ChatSession newChatSession(ChatSession.Parameters parameters) {
				return new TeamTalkChatSession((Parameters)parameters, mScheduler, mSoundSystem);
			}
			
			private readonly DelayedCallScheduler mScheduler;
			private readonly int mSoundSystem;
		}
		
		[System.Serializable]
		public sealed class Parameters : ChatSession.Parameters {
			public override bool isFullDuplex() {
				return mFullDuplex;
			}
			
			public override string getRoomName() {
				return mRoomName;
			}
			
			public string getHost() {
				return mHost;
			}
			
			public int getTcpPort() {
				return mTcpPort;
			}
			
			public int getUdpPort() {
				return mUdpPort;
			}
			
			public string getChannelPath() {
				return mChannelPath;
			}
			
			public string getChannelPassword() {
				return mChannelPassword;
			}
			
			public bool isVoiceActivationEnabled() {
				return mVoiceActivationEnabled;
			}
			
			public int getVoiceActivationLevel() {
				return mVoiceActivationLevel;
			}
			
			public string getUserDisplayName() {
				return mUserDisplayName;
			}
			
			public string getUsername() {
				return mUsername;
			}
			
			public string getPassword() {
				return mPassword;
			}
			
			/// <summary>
			/// Unknown keys are skipped. Missing ports stay at -1 and so fail in the constructor.
			/// voice_activation_level defaults to 2. username, password and channel_password also
			/// accept JSON null.
			/// </summary>
			public static Parameters fromJson(JsonReader @in) {
				string host = null;
				int tcpPort = -1;
				int udpPort = -1;
				string userDisplayName = null;
				string username = null;
				string password = null;
				string channelPath = null;
				string channelPassword = null;
				bool fullDuplex = false;
				bool voiceActivationEnabled = false;
				int voiceActivationLevel = 2;
				string roomName = null;
				
				@in.beginObject();
				while (@in.hasNext()) {
					string name = @in.nextName();
					if (name.Equals("host")) {
						host = @in.nextString();
					} else if (name.Equals("tcp_port")) {
						tcpPort = @in.nextInt();
					} else if (name.Equals("udp_port")) {
						udpPort = @in.nextInt();
					} else if (name.Equals("user_display_name")) {
						userDisplayName = @in.nextString();
					} else if (name.Equals("username")) {
						username = JsonUtil.nextStringOrNull(@in);
					} else if (name.Equals("password")) {
						password = JsonUtil.nextStringOrNull(@in);
					} else if (name.Equals("channel_path")) {
						channelPath = @in.nextString();
					} else if (name.Equals("channel_password")) {
						channelPassword = JsonUtil.nextStringOrNull(@in);
					} else if (name.Equals("is_full_duplex")) {
						fullDuplex = @in.nextBoolean();
					} else if (name.Equals("is_voice_activation_enabled")) {
						voiceActivationEnabled = @in.nextBoolean();
					} else if (name.Equals("voice_activation_level")) {
						voiceActivationLevel = @in.nextInt();
					} else if (name.Equals("room_name")) {
						roomName = @in.nextString();
					} else {
						@in.skipValue();
					}
				}
				@in.endObject();
				
				return new Parameters(host, tcpPort, udpPort, userDisplayName, username, password, channelPath, channelPassword, fullDuplex, voiceActivationEnabled, voiceActivationLevel, roomName);
			}
			
			/// <summary>
			/// All validation happens here, so every Parameters instance has a non-empty host,
			/// display name, channel path and room name, and positive ports. Example: tcp_port 0
			/// throws "TCP port must be positive".
			/// </summary>
			public Parameters(string host, int tcpPort, int udpPort, string userDisplayName, string username, string password, string channelPath, string channelPassword, bool fullDuplex, bool voiceActivationEnabled, int voiceActivationLevel, string roomName) {
				if (host == null || host.Equals("")) {
					throw new java.lang.RuntimeException("host cannot be null or empty");
				}
				if (tcpPort <= 0) {
					throw new java.lang.RuntimeException("TCP port must be positive");
				}
				if (udpPort <= 0) {
					throw new java.lang.RuntimeException("UDP port must be positive");
				}
				if (userDisplayName == null || userDisplayName.Equals("")) {
					throw new java.lang.RuntimeException("user display name cannot be null or empty");
				}
				// Null credentials and channel password become empty strings, so the login and
				// join calls always receive non-null values.
				if (username == null) {
					username = "";
				}
				if (password == null) {
					password = "";
				}
				if (channelPath == null || channelPath.Equals("")) {
					throw new java.lang.RuntimeException("channel path cannot be null or empty");
				}
				if (channelPassword == null) {
					channelPassword = "";
				}
				if (roomName == null || roomName.Equals("")) {
					throw new java.lang.RuntimeException("room name cannot be null or empty");
				}
				
				mHost = host;
				mTcpPort = tcpPort;
				mUdpPort = udpPort;
				mUserDisplayName = userDisplayName;
				mUsername = username;
				mPassword = password;
				mChannelPath = channelPath;
				mChannelPassword = channelPassword;
				mFullDuplex = fullDuplex;
				mVoiceActivationEnabled = voiceActivationEnabled;
				mVoiceActivationLevel = voiceActivationLevel;
				mRoomName = roomName;
			}
			
			private readonly string mHost;
			private readonly int mTcpPort;
			private readonly int mUdpPort;
			private readonly string mUserDisplayName;
			private readonly string mUsername;
			private readonly string mPassword;
			private readonly string mChannelPath;
			private readonly string mChannelPassword;
			private readonly bool mFullDuplex;
			private readonly bool mVoiceActivationEnabled;
			private readonly int mVoiceActivationLevel;
			private readonly string mRoomName;
		}
		
		/// <summary>
		/// Kept in mPendingCommands under the command id, and invoked at most once with either the
		/// success or the error outcome.
		/// </summary>
		private interface CommandCallback {
			void onSuccess();
			void onError(ClientErrorMsg errorMessage);
		}
		
		/// <summary>
		/// Looks up the sender when the adapter is built and keeps that UserAdapter, so later
		/// changes to the sender aren't reflected in it.
		/// </summary>
		private sealed class TextMessageAdapter : ChatSession.TextMessage {
			public TextMessageAdapter(TeamTalkBase client, dk.bearware.TextMessage ttTextMessage) {
				mTTTextMessage = ttTextMessage;
				
				dk.bearware.User user = new dk.bearware.User();
				if (!client.getUser(ttTextMessage.nFromUserID, user)) {
					throw new java.lang.RuntimeException("couldn't get User object for sender");
				}
				
				mSender = new UserAdapter(user);
			}
			
			public ChatSession.User getSender() {
				return mSender;
			}
			
			public string getMessage() {
				return cleanTTString(mTTTextMessage.szMessage);
			}
			
			private readonly ChatSession.User mSender;
			private readonly dk.bearware.TextMessage mTTTextMessage;
		}
		
		/// <summary>
		/// Equality and hash code use only nUserID, so adapters made from different events for the
		/// same user are interchangeable in collections.
		/// </summary>
		private sealed class UserAdapter : ChatSession.User {
			internal UserAdapter(dk.bearware.User user) {
				mTTUser = user;
			}
			
			public string getDisplayName() {
				return cleanTTString(mTTUser.szNickname);
			}

			public bool isTalking() {
				return (mTTUser.uUserState & 1) != 0;
			}
			
			public override bool Equals(object o) {
				if (o == null || !(o is UserAdapter)) {
					return false;
				}
				
				UserAdapter otherUser = (UserAdapter)o;
				return mTTUser.nUserID == otherUser.mTTUser.nUserID;
			}
			
			public override int GetHashCode() {
				return mTTUser.nUserID;
			}
			
			private readonly dk.bearware.User mTTUser;
		}
		
		/// <summary>
		/// Stays at -1 until onLoginSuccess resolves the channel path, and text messages and join
		/// events are matched against it.
		/// </summary>
		private int mChannelId = -1;
		private readonly TeamTalk5 mClient;
		private int mDefaultSoundInputDeviceId;
		private int mDefaultSoundOutputDeviceId;
		private readonly TeamTalkEventHandler mEventHandler;
		private bool mFullDuplexEnabled = false;
		/// <summary>
		/// Listeners are notified in the order they were added.
		/// </summary>
		private readonly ArrayList mListeners = new ArrayList();
		private bool mIOSVolumeWorkAround = false;
		private bool mOpen = false;
		private bool mClosed = false;
		private readonly Parameters mParameters;
		/// <summary>
		/// Maps each Integer command id to its CommandCallback until the server answers it.
		/// </summary>
		private readonly HashMap mPendingCommands = new HashMap();
		private Cancelable mPollCancelable = null;
		private Cancelable mReconnectCancelable = null;
		private readonly DelayedCallScheduler mScheduler;
		private bool mTalking = false;
		/// <summary>
		/// Ids of other users currently seen as talking, used to fire start and stop events only
		/// when that state changes.
		/// </summary>
		private readonly HashSet mTalkingUsers = new HashSet();
		private bool mTTVoiceActivationEnabled = false;
		private bool mTTVoiceTransmissionEnabled = false;
		/// <summary>
		/// The local user's id, -1 until login succeeds.
		/// </summary>
		private int mUserId = -1;
		/// <summary>
		/// Maps each Integer user id to a UserAdapter for the other users in the joined channel.
		/// </summary>
		private readonly HashMap mUsers = new HashMap();
	}
}
