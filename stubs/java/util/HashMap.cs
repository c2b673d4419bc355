// Stand-in for the Java class library: java.util.HashMap, TreeMap and their live views
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace java.util
{
	public abstract class AbstractMap : java.lang.Object, Map
	{
		// Java maps allow a null key; .NET dictionaries don't, so it is stored as this marker.
		private static readonly object NullKey = new object();
		private readonly IDictionary<object, object> map;

		protected AbstractMap(IDictionary<object, object> map)
		{
			this.map = map;
		}

		private static object wrap(object key) { return key ?? NullKey; }
		private static object unwrap(object key) { return key == NullKey ? null : key; }

		public object put(object key, object value)
		{
			map.TryGetValue(wrap(key), out object old);
			map[wrap(key)] = value;
			return old;
		}

		public object get(object key)
		{
			map.TryGetValue(wrap(key), out object value);
			return value;
		}

		public bool containsKey(object key)
		{
			return map.ContainsKey(wrap(key));
		}

		public object remove(object key)
		{
			map.TryGetValue(wrap(key), out object old);
			map.Remove(wrap(key));
			return old;
		}

		public int size()
		{
			return map.Count;
		}

		public void clear()
		{
			map.Clear();
		}

		public Set entrySet()
		{
			return new View(this, () => map.Select(p => (object)new SimpleEntry(unwrap(p.Key), p.Value)));
		}

		public Set keySet()
		{
			return new View(this, () => map.Keys.Select(unwrap));
		}

		public Collection values()
		{
			return new View(this, () => map.Values);
		}

		private sealed class View : AbstractCollection, Set
		{
			private readonly AbstractMap owner;
			private readonly Func<IEnumerable> items;

			internal View(AbstractMap owner, Func<IEnumerable> items)
			{
				this.owner = owner;
				this.items = items;
			}

			public override Iterator iterator()
			{
				// Changing the map while this iterator is in use throws InvalidOperationException,
				// not Java's ConcurrentModificationException.
				return new EnumeratorIterator(items());
			}

			public override int size()
			{
				return owner.size();
			}
		}

		private sealed class SimpleEntry : java.lang.Object, Map.Entry
		{
			private readonly object key, value;

			internal SimpleEntry(object key, object value)
			{
				this.key = key;
				this.value = value;
			}

			public object getKey() { return key; }
			public object getValue() { return value; }
		}
	}

	public class HashMap : AbstractMap
	{
		public HashMap() : base(new Dictionary<object, object>())
		{
		}
	}

	public class TreeMap : AbstractMap
	{
		/// <summary>
		/// A null key reaches the comparator as the NullKey marker object, whereas Java's TreeMap
		/// passes null itself.
		/// </summary>
		public TreeMap(Comparator comparator) : base(new SortedDictionary<object, object>(new ComparatorAdapter(comparator)))
		{
		}
	}

	public class HashSet : AbstractCollection, Set
	{
		private readonly HashSet<object> items = new HashSet<object>();

		public override bool add(object o) { return items.Add(o); }
		public override bool contains(object o) { return items.Contains(o); }
		public bool remove(object o) { return items.Remove(o); }
		public override int size() { return items.Count; }
		public override Iterator iterator() { return new EnumeratorIterator(items); }
	}
}
