// Stand-in for the Java class library: java.io.Closeable
namespace java.io
{
	public interface Closeable : java.lang.AutoCloseable
	{
	}
}
