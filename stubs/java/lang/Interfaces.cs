// Stand-in for the Java class library: java.lang.Iterable, Runnable, AutoCloseable
namespace java.lang
{
	public interface Iterable : global::System.Collections.IEnumerable
	{
		java.util.Iterator iterator();
	}

	public interface Runnable
	{
		void run();
	}

	public interface AutoCloseable : global::System.IDisposable
	{
		void close();
	}
}
