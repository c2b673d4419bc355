// Stand-in for the Java class library: java.net.URLConnection (what a URL without an HTTP handler opens)
namespace java.net
{
	public class URLConnection
	{
		protected URL url;

		internal URLConnection(URL url)
		{
			this.url = url;
		}
	}
}
