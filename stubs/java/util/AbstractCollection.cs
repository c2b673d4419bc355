// Stand-in for the Java class library: java.util.AbstractCollection, AbstractList, ArrayList
using System.Collections;
using System.Collections.Generic;

namespace java.util
{
	public abstract class AbstractCollection : java.lang.Object, Collection
	{
		public abstract Iterator iterator();
		public abstract int size();

		public virtual bool add(object o)
		{
			// Throws .NET's NotSupportedException, not Java's UnsupportedOperationException.
			throw new System.NotSupportedException();
		}

		public virtual bool contains(object o)
		{
			for (Iterator it = iterator(); it.hasNext();)
				if (Equals(o, it.next()))
					return true;
			return false;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			for (Iterator it = iterator(); it.hasNext();)
				yield return it.next();
		}
	}

	// Iterates a .NET sequence; used by the collections and their views.
	internal sealed class EnumeratorIterator : java.lang.Object, Iterator
	{
		private readonly IEnumerator e;
		private bool ahead, more;

		internal EnumeratorIterator(IEnumerable items)
		{
			// Changing the underlying collection during iteration throws the .NET enumerator's
			// InvalidOperationException, not Java's ConcurrentModificationException.
			e = items.GetEnumerator();
		}

		public bool hasNext()
		{
			if (!ahead)
			{
				more = e.MoveNext();
				ahead = true;
			}
			return more;
		}

		public object next()
		{
			if (!hasNext())
				throw new NoSuchElementException();
			ahead = false;
			return e.Current;
		}
	}

	public class NoSuchElementException : java.lang.RuntimeException
	{
	}

	public abstract class AbstractList : AbstractCollection, List
	{
		public abstract object get(int index);
	}

	public class ArrayList : AbstractList
	{
		private readonly List<object> items;

		public ArrayList()
		{
			items = new List<object>();
		}

		public ArrayList(int initialCapacity)
		{
			items = new List<object>(initialCapacity);
		}

		public ArrayList(Collection c)
		{
			items = new List<object>();
			for (Iterator it = c.iterator(); it.hasNext();)
				items.Add(it.next());
		}

		public override bool add(object o)
		{
			items.Add(o);
			return true;
		}

		public override object get(int index)
		{
			check(index);
			return items[index];
		}

		public object set(int index, object o)
		{
			check(index);
			object old = items[index];
			items[index] = o;
			return old;
		}

		public object remove(int index)
		{
			check(index);
			object old = items[index];
			items.RemoveAt(index);
			return old;
		}

		public bool remove(object o)
		{
			return items.Remove(o);
		}

		public override int size()
		{
			return items.Count;
		}

		public void clear()
		{
			items.Clear();
		}

		public override bool contains(object o)
		{
			return items.Contains(o);
		}

		public override Iterator iterator()
		{
			return new EnumeratorIterator(items);
		}

		internal void sort(Comparator c)
		{
			// A stable merge: OrderBy keeps the order of equal elements, as Java's sort does.
			var sorted = new List<object>(System.Linq.Enumerable.OrderBy(items, x => x, new ComparatorAdapter(c)));
			items.Clear();
			items.AddRange(sorted);
		}

		private void check(int index)
		{
			if (index < 0 || index >= items.Count)
				throw new java.lang.IndexOutOfBoundsException("Index: " + index + ", Size: " + items.Count);
		}
	}

	internal sealed class ComparatorAdapter : IComparer<object>
	{
		private readonly Comparator c;

		internal ComparatorAdapter(Comparator c)
		{
			this.c = c;
		}

		public int Compare(object a, object b)
		{
			return c.compare(a, b);
		}
	}

	public static class Collections
	{
		/// <summary>
		/// Any list that is not an ArrayList fails with InvalidCastException, where Java sorts
		/// every List, and a null comparator fails once two elements are compared instead of
		/// falling back to natural order.
		/// </summary>
		public static void sort(List list, Comparator c)
		{
			((ArrayList)list).sort(c);
		}
	}
}
