// Stand-in for the Java class library: java.util.Iterator, Collection, List, Set, Map, Map.Entry, Comparator
namespace java.util
{
	public interface Iterator
	{
		bool hasNext();
		object next();
	}

	public interface Collection : java.lang.Iterable
	{
		int size();
		bool contains(object o);
		bool add(object o);
	}

	public interface List : Collection
	{
		object get(int index);
	}

	public interface Set : Collection
	{
	}

	public interface Map
	{
		object put(object key, object value);
		object get(object key);
		int size();
		Set entrySet();

		public interface Entry
		{
			object getKey();
			object getValue();
		}
	}

	public interface Comparator
	{
		int compare(object a, object b);
	}
}
