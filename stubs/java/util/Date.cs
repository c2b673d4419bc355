// Stand-in for the Java class library: java.util.Date, Vector
using System;
using System.Collections.Generic;

namespace java.util
{
	public class Date : java.lang.Object
	{
		private readonly long time;

		public Date() : this(java.lang.System.currentTimeMillis())
		{
		}

		// Milliseconds since 1970-01-01T00:00Z.
		public Date(long time)
		{
			this.time = time;
		}

		public long getTime()
		{
			return time;
		}

		public int compareTo(Date other)
		{
			return time.CompareTo(other.time);
		}
	}

	public class Vector : java.lang.Object
	{
		private readonly List<object> items = new List<object>();

		public int size()
		{
			return items.Count;
		}

		public object elementAt(int index)
		{
			// An index out of range throws ArgumentOutOfRangeException, not Java's
			// ArrayIndexOutOfBoundsException.
			return items[index];
		}

		public bool add(object o)
		{
			items.Add(o);
			return true;
		}
	}
}
