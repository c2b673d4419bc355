// Stand-in for the Java class library: java.io.IOException, FileNotFoundException, UnsupportedEncodingException
using System;
using System.Text;

namespace java.io
{
	public class IOException : java.lang.Exception
	{
		public IOException(string message) : base(message) { }
		public IOException(string message, global::System.Exception cause) : base(message, cause) { }

		// The .NET failures that Java reports as IOException.
		internal static bool isIO(global::System.Exception e)
		{
			return e is global::System.IO.IOException || e is UnauthorizedAccessException || e is ObjectDisposedException
				|| e is NotSupportedException || e is System.Net.WebException || e is System.Net.Sockets.SocketException
				|| e is System.Net.ProtocolViolationException || e is System.Security.SecurityException;
		}

		internal static IOException of(global::System.Exception e)
		{
			return new IOException(e.Message, e);
		}

		// Java charsets: UTF-8 without a BOM on write and no BOM stripping on read; null is the platform default.
		internal static Encoding charset(string name)
		{
			Encoding e;
			try
			{
				e = name == null ? Encoding.Default : Encoding.GetEncoding(name);
			}
			catch (ArgumentException)
			{
				throw new UnsupportedEncodingException(name);
			}
			return e is UTF8Encoding ? new UTF8Encoding(false) : e;
		}
	}

	public class FileNotFoundException : IOException
	{
		public FileNotFoundException(string message) : base(message) { }
	}

	public class UnsupportedEncodingException : IOException
	{
		public UnsupportedEncodingException(string message) : base(message) { }
	}
}
