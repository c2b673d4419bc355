/*
 * Asks the web API for the current set of message ids and reports whether any id in it was missing
 * from the set kept by the previous successful check. check creates a success listener and an
 * error listener, each bound to this checker and the caller's callback. It wraps them in a
 * MessageIdSetRequest, hands that to the ApiClient, and returns the client's Cancelable. On
 * success the stored set is replaced, the registered completion listeners run, and then the
 * callback gets the result. On error only the callback runs, with false, and the stored set is
 * left unchanged.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using IKVM.Attributes;
using IKVM.Runtime;

namespace com.quadazo.apptoolkit.shared.mail
{
	public sealed class MailChecker : global::java.lang.Object
	{
		/// <summary>
		/// Set once in the constructor; every check sends its request through this client.
		/// </summary>
		[Modifiers(Modifiers.Private | Modifiers.Final)]
		private global::com.quadazo.apptoolkit.shared.webapi.ApiClient mApiClient;

		/// <summary>
		/// Ids from the last successful check. It starts empty, so the first check that returns at
		/// least one id reports new mail. Each success replaces the set rather than merging into
		/// it.
		/// </summary>
		[Signature("Ljava/util/Set<Ljava/lang/Integer;>;")]
		private global::java.util.Set mMessageIds;

		/// <summary>
		/// Completion listeners in registration order. Duplicates are kept, so a listener added
		/// twice runs twice on each successful check.
		/// </summary>
		[Modifiers(Modifiers.Private | Modifiers.Final)]
		[Signature("Ljava/util/ArrayList<Lcom/quadazo/apptoolkit/shared/mail/MailChecker$OnCompletionListener;>;")]
		private global::java.util.ArrayList mOnCompletionListeners;

		/// <summary>
		/// These static accessors let the nested listener classes read and replace the checker's
		/// private fields.
		/// </summary>
		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[LineNumberTable(14)]
		internal static global::java.util.Set getMessageIds(MailChecker mailChecker)
		{
			return mailChecker.mMessageIds;
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[LineNumberTable(14)]
		internal static global::java.util.Set setMessageIds(MailChecker mailChecker, global::java.util.Set messageIds)
		{
			mailChecker.mMessageIds = messageIds;
			return messageIds;
		}

		[Modifiers(Modifiers.Static | Modifiers.Synthetic)]
		[LineNumberTable(14)]
		internal static global::java.util.ArrayList getOnCompletionListeners(MailChecker mailChecker)
		{
			return mailChecker.mOnCompletionListeners;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			159, 169, 232, 61, 107,
			171, 103
		})]
		public MailChecker(global::com.quadazo.apptoolkit.shared.webapi.ApiClient apiClient)
		{
			mMessageIds = new global::java.util.HashSet();
			mOnCompletionListeners = new global::java.util.ArrayList();
			mApiClient = apiClient;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			159, 174, 109
		})]
		public void addOnCompletionListener(global::com.quadazo.apptoolkit.shared.mail.MailChecker.OnCompletionListener listener)
		{
			mOnCompletionListeners.add(listener);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			159, 178, 109
		})]
		public void removeOnCompletionListener(global::com.quadazo.apptoolkit.shared.mail.MailChecker.OnCompletionListener listener)
		{
			// ArrayList.remove drops only the first matching entry, so a listener added twice
			// stays registered once.
			mOnCompletionListeners.remove(listener);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			159, 182, 232, 83, 232,
			72
		})]
		public global::com.quadazo.apptoolkit.shared.util.Cancelable check(global::com.quadazo.apptoolkit.shared.mail.MailChecker.Callback callback)
		{
			// Each call gets fresh listeners that capture its callback. Overlapping checks
			// therefore report to their own callbacks but share the one stored id set.
			MessageIdsListener listener = new MessageIdsListener(this, callback);
			MessageIdsErrorListener errorListener = new MessageIdsErrorListener(this, callback);
			// The Cancelable comes straight from the ApiClient; this class keeps no reference to
			// it.
			return mApiClient.performRequest(new global::com.quadazo.apptoolkit.shared.mail.MessageIdSetRequest("https://secure.mailservice.example/mail/new_message_ids", listener, errorListener));
		}

		/// <summary>
		/// Success handler for one check: compares the response with the stored ids, stores the
		/// response, then notifies listeners and the callback.
		/// </summary>
		[Signature("Ljava/lang/Object;Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Ljava/util/Set<Ljava/lang/Integer;>;>;")]
		[EnclosingMethod(null, "check", "(Lcom.quadazo.apptoolkit.shared.mail.MailChecker$Callback;)Lcom.quadazo.apptoolkit.shared.util.Cancelable;")]
		[SpecialName]
		internal class MessageIdsListener : global::java.lang.Object, global::com.quadazo.apptoolkit.shared.http.client.Response.Listener
		{
			[Modifiers(Modifiers.Synthetic | Modifiers.Final)]
			internal global::com.quadazo.apptoolkit.shared.mail.MailChecker.Callback callback;

			[Modifiers(Modifiers.Synthetic | Modifiers.Final)]
			internal global::com.quadazo.apptoolkit.shared.mail.MailChecker mailChecker;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(new byte[]
			{
				159, 185, 98, 123, 115,
				98, 130, 98, 109, 127,
				6, 108, 98, 104, 142
			})]
			[Signature("(Ljava/util/Set<Ljava/lang/Integer;>;)V")]
			public virtual void onResponse(global::java.util.Set messageIds)
			{
				// Only ids absent from the stored set count; ids that have disappeared do not.
				// Example: with stored {1,2}, a response of {2,3} gives true because 3 is new,
				// while {1} gives false.
				bool hasNewMessages = false;

				global::java.util.Iterator idIterator = messageIds.iterator();
				while (idIterator.hasNext())
				{
					global::java.lang.Integer id = (global::java.lang.Integer)idIterator.next();
					if (!global::com.quadazo.apptoolkit.shared.mail.MailChecker.getMessageIds(this.mailChecker).contains(id))
					{
						hasNewMessages = true;
						// One unknown id settles the result, so the scan stops at the first one.
						break;
					}
				}
				// The response set object itself becomes the stored set, and the next check
				// compares against it.
				global::com.quadazo.apptoolkit.shared.mail.MailChecker.setMessageIds(this.mailChecker, messageIds);
				// Listeners run on every successful check, whether or not there is new mail, and
				// always before the callback. A copy is iterated, so a listener may add or remove
				// listeners during its call.
				global::java.util.Iterator listenerIterator = new global::java.util.ArrayList(global::com.quadazo.apptoolkit.shared.mail.MailChecker.getOnCompletionListeners(this.mailChecker)).iterator();
				while (listenerIterator.hasNext())
				{
					global::com.quadazo.apptoolkit.shared.mail.MailChecker.OnCompletionListener listener = (global::com.quadazo.apptoolkit.shared.mail.MailChecker.OnCompletionListener)listenerIterator.next();
					listener.onCompletion(this.mailChecker);
				}
				// A null callback is allowed; the check then only updates the ids and runs the
				// completion listeners.
				if (this.callback != null)
				{
					this.callback.onMailCheckResult(hasNewMessages);
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(40)]
			internal MessageIdsListener(MailChecker mailChecker, MailChecker.Callback callback)
			{
				this.mailChecker = mailChecker;
				this.callback = callback;
			}

			/// <summary>
			/// Untyped entry point; a response that is not a Set fails the cast here.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			[Modifiers(Modifiers.Public | Modifiers.Synthetic | Modifiers.Bridge | Modifiers.Volatile)]
			[LineNumberTable(40)]
			public virtual void onResponse(object response)
			{
				this.onResponse((global::java.util.Set)response);
			}
		}

		/// <summary>
		/// Failure handler: leaves the stored ids alone and skips completion listeners. The
		/// callback receives the same false as a check that found nothing new.
		/// </summary>
		[EnclosingMethod(null, "check", "(Lcom.quadazo.apptoolkit.shared.mail.MailChecker$Callback;)Lcom.quadazo.apptoolkit.shared.util.Cancelable;")]
		[SpecialName]
		internal class MessageIdsErrorListener : global::java.lang.Object, global::com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener
		{
			[Modifiers(Modifiers.Synthetic | Modifiers.Final)]
			internal global::com.quadazo.apptoolkit.shared.mail.MailChecker.Callback callback;

			[Modifiers(Modifiers.Synthetic | Modifiers.Final)]
			internal global::com.quadazo.apptoolkit.shared.mail.MailChecker mailChecker;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(59)]
			internal MessageIdsErrorListener(MailChecker mailChecker, MailChecker.Callback callback)
			{
				this.mailChecker = mailChecker;
				this.callback = callback;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[LineNumberTable(new byte[]
			{
				12, 104, 142
			})]
			public virtual void onErrorResponse(global::com.quadazo.apptoolkit.shared.http.client.HttpClientError error)
			{
				if (callback != null)
				{
					callback.onMailCheckResult(false);
				}
			}
		}

		/// <summary>
		/// Receives the outcome of a check: true only when a successful response held an id not in
		/// the previous set.
		/// </summary>
		public interface Callback
		{
			void onMailCheckResult(bool hasNewMail);
		}

		/// <summary>
		/// Called after each successful check, before the Callback, and not on errors.
		/// </summary>
		public interface OnCompletionListener
		{
			void onCompletion(MailChecker checker);
		}
	}
}
