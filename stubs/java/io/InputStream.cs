// Stand-in for the Java class library: java.io.InputStream, FileInputStream, BufferedInputStream
using System.IO;

namespace java.io
{
	public abstract class InputStream
	{
		internal readonly Stream stream;

		internal InputStream(Stream stream)
		{
			this.stream = stream;
		}

		public int read(byte[] b)
		{
			return read(b, 0, b.Length);
		}

		/// <summary>
		/// A bad off or len throws .NET's ArgumentException here, unlike Java, which throws
		/// IndexOutOfBoundsException.
		/// </summary>
		public int read(byte[] b, int off, int len)
		{
			try
			{
				int n = stream.Read(b, off, len);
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
				stream.Close();
			}
			catch (global::System.Exception e) when (IOException.isIO(e))
			{
				throw IOException.of(e);
			}
		}
	}

	public class FileInputStream : InputStream
	{
		public FileInputStream(string name) : base(FileOutputStream.open(name, FileMode.Open, FileAccess.Read)) { }
		public FileInputStream(File file) : this(file.path) { }
	}

	public class BufferedInputStream : InputStream
	{
		public BufferedInputStream(InputStream @in) : base(new BufferedStream(@in.stream)) { }
	}
}
