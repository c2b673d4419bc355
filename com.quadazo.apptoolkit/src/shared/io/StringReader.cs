/*
 * Reads characters from an in-memory string through the Reader interface. The constructor rejects
 * null and caches the length, and read copies chunks from the cursor forward, advancing it, until
 * it returns -1 at the end. close drops the string reference, and later read calls check that null
 * to detect the closed state; Dispose routes to close so the reader works in using blocks.
 */
namespace com.quadazo.apptoolkit.shared.io
{
	[global::IKVM.Attributes.Implements(new string[]
	{
		"com.quadazo.apptoolkit.shared.io.Reader"
	})]
	public sealed class StringReader : global::java.lang.Object, global::com.quadazo.apptoolkit.shared.io.Reader, global::java.io.Closeable, global::java.lang.AutoCloseable
	{
		// Set to null by close; read treats null as closed.
		private string @in;

		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
		private int length;

		// Index of the next char to copy, from 0 up to length.
		private int next;

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.LineNumberTable(new byte[]
		{
			159, 175, 104, 99, 144, 103,
			108, 103
		})]
		public StringReader(string @in)
		{
			if (@in == null)
			{
				throw new global::java.lang.NullPointerException("in == null");
			}
			this.@in = @in;
			this.length = global::java.lang.String.instancehelper_length(@in);
			this.next = 0;
		}

		// Returns null after close.
		public string getInput()
		{
			return this.@in;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Throws(new string[]
		{
			"java.io.IOException"
		})]
		[global::IKVM.Attributes.LineNumberTable(new byte[]
		{
			8, 104, 144, 154, 107, 99,
			130, 110, 130, 116, 123, 110
		})]
		public int read(char[] cbuf, int off, int len)
		{
			if (this.@in == null)
			{
				throw new global::java.lang.IllegalStateException("already closed");
			}
			// The final check catches int overflow: off 1 with len int.MaxValue wraps to a
			// negative sum.
			if (off < 0 || off > cbuf.Length || len < 0 || off + len > cbuf.Length || off + len < 0)
			{
				throw new global::java.lang.IndexOutOfBoundsException();
			}
			// Checked before the end test, so a zero-length request returns 0 even when the input
			// is used up.
			if (len == 0)
			{
				return 0;
			}
			if (this.next >= this.length)
			{
				return -1;
			}
			// Copies only what remains: with length 10, next 8 and len 5, num is 2, next becomes
			// 10, and the following call returns -1.
			int num = global::java.lang.Math.min(this.length - this.next, len);
			global::java.lang.String.instancehelper_getChars(this.@in, this.next, this.next + num, cbuf, off);
			this.next += num;
			return num;
		}

		public void close()
		{
			this.@in = null;
		}

		void global::System.IDisposable.Dispose()
		{
			this.close();
		}
	}
}
