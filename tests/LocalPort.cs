using System.Net;
using System.Net.Sockets;

namespace Tests
{
	static class LocalPort
	{
		/// <summary>A loopback port that nothing listens on now, for a test's own HttpListener.</summary>
		public static int Free()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}
	}
}
