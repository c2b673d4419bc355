/*
 * Defines a chat room session contract together with how sessions are created and observed. A
 * Factory reads Parameters from JSON, reports the MIME type it expects, and turns those Parameters
 * into a session through newChatSession. Clients register Listener objects to hear about the
 * session opening, errors, users joining, leaving, updating and talking, and text sent to the
 * room. Parameters is serializable, so a room name and duplex choice can be stored or passed on
 * before any session exists.
 */
using System;
namespace com.quadazo.apptoolkit.shared.chat
{
	/// <summary>An instantiated ChatSession that allows to talk with other people</summary>
	public interface ChatSession : java.lang.AutoCloseable
	{
		void addListener(ChatSession.Listener listener);
		void removeListener(ChatSession.Listener listener);
		bool isFullDuplexSupported();
		bool isFullDuplexEnabled();
		void setFullDuplexEnabled(bool enabled);
		string getRoomName();
		bool isOpen();
		void open();
		/// <summary>
		/// Returns a bare Iterable, so a caller that needs sorting or indexing must copy it first,
		/// as ChatUtil.getSortedUserList does.
		/// </summary>
		java.lang.Iterable getUsers();
		bool isVoiceInputAvailable();
		bool isTalking();
		void startTalking();
		void stopTalking();
		void sendTextMessageToRoom(string message);
		/// <summary>A Parameters object is used to create a ChatSession</summary>
		[global::System.Serializable]
		public abstract class Parameters : java.lang.Object, java.io.Serializable.__Interface, global::System.Runtime.Serialization.ISerializable
		{
			public abstract bool isFullDuplex();
			public abstract string getRoomName();
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public Parameters()
			{
			}
			[global::IKVM.Attributes.HideFromJava]
			public static implicit operator java.io.Serializable(ChatSession.Parameters _)
			{
				java.io.Serializable __result = default(java.io.Serializable);
				// Wraps this Parameters instance in a java.io.Serializable value by storing it in
				// that value's __n419d09ce27d40ccf8a2fb2a7 field.
				__result.__n419d09ce27d40ccf8a2fb2a7 = _;
				return __result;
			}
			[global::IKVM.Attributes.HideFromJava]
			[global::System.Security.SecurityCritical]
			protected virtual void GetObjectData(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
			{
				global::ikvm.@internal.Serialization.writeObject(this, info);
			}
			[global::System.Security.SecurityCritical]
			void global::System.Runtime.Serialization.ISerializable.GetObjectData(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
			{
				// The explicit ISerializable method forwards to the protected virtual one, so
				// subclasses can override how they are written.
				this.GetObjectData(info, context);
			}
			[global::IKVM.Attributes.HideFromJava]
			protected Parameters(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
			{
				// Deserialization constructor: fields are restored by
				// ikvm.internal.Serialization.readObject, the counterpart of the writeObject call
				// above.
				global::ikvm.@internal.Serialization.readObject(this, info);
			}
		}

		/// <summary>Instantiation mechanism to create a ChatSession.</summary>
		public interface Factory
		{
			string getChatSessionParametersJsonMimeType();
			/// <exception cref="global::java.io.IOException"/>
			ChatSession.Parameters chatSessionParametersFromJson(com.quadazo.apptoolkit.shared.json.stream.JsonReader reader);
			ChatSession newChatSession(ChatSession.Parameters parameters);
		}

		public interface Listener
		{
			void onError(string message);
			void onOpen();
			void onUserJoin(ChatSession.User user);
			void onUserLeave(ChatSession.User user);
			void onUserUpdate(ChatSession.User user);
			void onUserStartTalking(ChatSession.User user);
			void onUserStopTalking(ChatSession.User user);
			void onTextMessageFromRoom(ChatSession.TextMessage textMessage);
		}

		public interface TextMessage
		{
			ChatSession.User getSender();
			string getMessage();
		}

		public interface User
		{
			string getDisplayName();
			bool isTalking();
		}
	}
}
