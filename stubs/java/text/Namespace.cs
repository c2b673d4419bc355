// Stand-in for the Java class library: the java.text package (imported, nothing in it is used)
namespace java.text
{
	internal static class Namespace
	{
	}
}
