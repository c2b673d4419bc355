/*
 * Produces a snapshot of a session's users ordered by display name, ignoring case.
 * getSortedUserList copies the session's Iterable into a new ArrayList, then sorts that list with
 * DisplayNameComparator. Later changes to the session's users do not show up in a list already
 * returned.
 */
using System;
namespace com.quadazo.apptoolkit.shared.chat
{
	public sealed class ChatUtil : java.lang.Object
	{
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private ChatUtil()
		{
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static java.util.List/*<? extends ChatSession.User>*/ getSortedUserList(ChatSession session)
		{
			// The copy is needed because getUsers returns only an Iterable, while Collections.sort
			// needs a mutable List.
			global::java.util.ArrayList users = new global::java.util.ArrayList();
			global::java.util.Iterator it = session.getUsers().iterator();
			while (it.hasNext())
			{
				ChatSession.User u = (ChatSession.User)it.next();
				users.add(u);
			}

			java.util.Comparator comparator = new DisplayNameComparator();
			// Collections.sort is stable, so names that compare equal keep their session order:
			// "bob", "Alice", "alice" sorts to "Alice", "alice", "bob".
			java.util.Collections.sort(users, comparator);
			return users;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		[global::IKVM.Attributes.EnclosingMethod(null, "getSortedUserList", "(Lcom.quadazo.apptoolkit.shared.chat.ChatSession;)Ljava.util.List;")]
		internal sealed class DisplayNameComparator : java.lang.Object, java.util.Comparator
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public int compare(ChatSession.User a, ChatSession.User b)
			{
				return java.lang.String.CASE_INSENSITIVE_ORDER.compare(a.getDisplayName(), b.getDisplayName());
			}

			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public int compare(object a, object b)
			{
				// Collections.sort calls this untyped overload, and the casts throw
				// ClassCastException if an element is not a User.
				return this.compare((ChatSession.User)a, (ChatSession.User)b);
			}

			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal DisplayNameComparator() : base()
			{
			}
		}
	}
}
