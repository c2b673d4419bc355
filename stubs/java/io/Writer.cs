// Stand-in for the Java class library: java.io.Writer, OutputStreamWriter, FileWriter
using System.IO;

namespace java.io
{
	public abstract class Writer
	{
		private readonly TextWriter writer;

		internal Writer(TextWriter writer)
		{
			this.writer = writer;
		}

		public void write(string str)
		{
			try
			{
				writer.Write(str);
			}
			catch (global::System.Exception e) when (IOException.isIO(e))
			{
				throw IOException.of(e);
			}
		}

		// Flushes, then closes the whole chain below; a second close does nothing.
		public void close()
		{
			try
			{
				writer.Close();
			}
			catch (global::System.Exception e) when (IOException.isIO(e))
			{
				throw IOException.of(e);
			}
		}
	}

	public class OutputStreamWriter : Writer
	{
		public OutputStreamWriter(OutputStream @out) : this(@out, null) { }
		public OutputStreamWriter(OutputStream @out, string charsetName) : base(new StreamWriter(@out.stream, IOException.charset(charsetName))) { }
	}

	public class FileWriter : OutputStreamWriter
	{
		public FileWriter(string fileName) : base(new FileOutputStream(fileName)) { }
	}
}
