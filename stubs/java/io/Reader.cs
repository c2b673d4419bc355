// Stand-in for the Java class library: java.io.Reader, StringReader, InputStreamReader
using System.IO;

namespace java.io
{
	public abstract class Reader
	{
		private readonly TextReader reader;

		internal Reader(TextReader reader)
		{
			this.reader = reader;
		}

		public int read(char[] cbuf, int off, int len)
		{
			try
			{
				int n = reader.Read(cbuf, off, len);
				return n == 0 && len > 0 ? -1 : n;
			}
			catch (global::System.Exception e) when (IOException.isIO(e))
			{
				throw IOException.of(e);
			}
		}

		public void close()
		{
			try
			{
				reader.Close();
			}
			catch (global::System.Exception e) when (IOException.isIO(e))
			{
				throw IOException.of(e);
			}
		}
	}

	public class StringReader : Reader
	{
		/// <summary>
		/// A null string throws ArgumentNullException here, where Java's StringReader throws
		/// NullPointerException.
		/// </summary>
		public StringReader(string s) : base(new global::System.IO.StringReader(s)) { }
	}

	public class InputStreamReader : Reader
	{
		public InputStreamReader(InputStream @in) : this(@in, null) { }
		public InputStreamReader(InputStream @in, string charsetName) : base(new StreamReader(@in.stream, IOException.charset(charsetName), false)) { }
	}
}
