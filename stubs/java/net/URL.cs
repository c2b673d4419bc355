// Stand-in for the Java class library: java.net.URL, MalformedURLException
using System;

namespace java.net
{
	public sealed class URL
	{
		private readonly string spec;
		internal readonly string protocol;
		internal readonly Uri uri;

		public URL(string spec)
		{
			int colon = spec.IndexOf(':');
			protocol = colon > 0 ? spec.Substring(0, colon).ToLowerInvariant() : null;
			if (protocol == null)
				throw new MalformedURLException("no protocol: " + spec);
			if (Array.IndexOf(new[] { "http", "https", "ftp", "file", "jar", "mailto" }, protocol) < 0)
				throw new MalformedURLException("unknown protocol: " + protocol);
			if (!Uri.TryCreate(spec, UriKind.Absolute, out uri))
				throw new MalformedURLException(spec);
			this.spec = spec;
		}

		// RFC 3986 resolution of spec against context.
		public URL(URL context, string spec)
		{
			// A null context throws NullReferenceException here, where Java parses spec alone, and
			// the resolved scheme is not checked against the known protocols.
			if (!Uri.TryCreate(context.uri, spec, out uri))
				throw new MalformedURLException(spec);
			protocol = uri.Scheme;
			this.spec = uri.AbsoluteUri;
		}

		public URLConnection openConnection()
		{
			return protocol == "http" || protocol == "https" ? new HttpURLConnection(this) : new URLConnection(this);
		}

		public override string ToString()
		{
			return spec;
		}
	}

	public class MalformedURLException : java.io.IOException
	{
		public MalformedURLException(string message) : base(message) { }
	}
}
