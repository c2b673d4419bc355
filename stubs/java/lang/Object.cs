// Stand-in for the Java class library: java.lang.Object
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace java.lang
{
	public class Object
	{
		private static readonly ConcurrentDictionary<Type, bool> finalizes = new ConcurrentDictionary<Type, bool>();

		public Object()
		{
			// Only types that override finalize() stay finalizable.
			if (!finalizes.GetOrAdd(GetType(), t => t.GetMethod("finalize", BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null).DeclaringType != typeof(Object)))
				GC.SuppressFinalize(this);
		}

		~Object()
		{
			finalize();
		}

		protected virtual void finalize()
		{
		}
	}
}
