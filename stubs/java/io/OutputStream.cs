// Stand-in for the Java class library: java.io.OutputStream, FileOutputStream, BufferedOutputStream, ByteArrayOutputStream, DataOutputStream
using System.IO;

namespace java.io
{
	public abstract class OutputStream
	{
		internal readonly Stream stream;

		internal OutputStream(Stream stream)
		{
			this.stream = stream;
		}

		public void write(byte[] b)
		{
			// A null array fails with NullReferenceException here, where Java throws
			// NullPointerException.
			write(b, 0, b.Length);
		}

		public void write(byte[] b, int off, int len)
		{
			try
			{
				stream.Write(b, off, len);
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

	public class FileOutputStream : OutputStream
	{
		// Creates or truncates the file.
		public FileOutputStream(string name) : base(open(name, FileMode.Create, FileAccess.Write)) { }
		public FileOutputStream(File file) : this(file.path) { }
		public FileOutputStream(File file, bool append) : base(open(file.path, append ? FileMode.Append : FileMode.Create, FileAccess.Write)) { }

		internal static FileStream open(string name, FileMode mode, FileAccess access)
		{
			try
			{
				return new FileStream(name, mode, access, FileShare.ReadWrite | FileShare.Delete);
			}
			catch (global::System.Exception e) when (!(e is java.lang.Throwable))
			{
				throw new FileNotFoundException(name + " (" + e.Message + ")");
			}
		}
	}

	public class BufferedOutputStream : OutputStream
	{
		public BufferedOutputStream(OutputStream @out) : base(new BufferedStream(@out.stream)) { }
	}

	public class ByteArrayOutputStream : OutputStream
	{
		/// <summary>
		/// Close disposes the MemoryStream, so later writes throw, whereas Java's
		/// ByteArrayOutputStream ignores close.
		/// </summary>
		public ByteArrayOutputStream() : base(new MemoryStream()) { }

		public byte[] toByteArray()
		{
			return ((MemoryStream)stream).ToArray();
		}
	}

	// Unbuffered: each write goes straight to the wrapped stream.
	public class DataOutputStream : OutputStream
	{
		public DataOutputStream(OutputStream @out) : base(@out.stream) { }
	}
}
