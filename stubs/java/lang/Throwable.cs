// Stand-in for the Java class library: java.lang.Throwable, Exception, RuntimeException and the unchecked exceptions
using System;
using System.Runtime.Serialization;

namespace java.lang
{
	[Serializable]
	public class Throwable : global::System.Exception
	{
		private readonly string detailMessage;

		/// <summary>
		/// Message, the .NET property, carries .NET's default text here while getMessage returns
		/// null, as Java's does.
		/// </summary>
		public Throwable() { }
		public Throwable(string message) : base(message) { detailMessage = message; }
		public Throwable(global::System.Exception cause) : this(describe(cause), cause) { }
		public Throwable(string message, global::System.Exception cause) : base(message, cause) { detailMessage = message; }
		protected Throwable(SerializationInfo info, StreamingContext context) : base(info, context) { detailMessage = info.GetString("Message"); }

		internal static string describe(global::System.Exception e)
		{
			if (e == null)
				return null;
			string m = instancehelper_getMessage(e);
			return e.GetType().FullName + (m == null ? "" : ": " + m);
		}

		public virtual string getMessage()
		{
			return detailMessage;
		}

		public static string instancehelper_getMessage(global::System.Exception e)
		{
			return e is Throwable t ? t.getMessage() : e.Message;
		}

		public virtual void printStackTrace()
		{
			// Prints .NET's Exception.ToString layout with inner exceptions and .NET frames, not
			// Java's "at" lines and "Caused by" sections.
			Console.Error.WriteLine(this);
		}
	}

	[Serializable]
	public class Exception : Throwable
	{
		public Exception() { }
		public Exception(string message) : base(message) { }
		public Exception(global::System.Exception cause) : base(cause) { }
		public Exception(string message, global::System.Exception cause) : base(message, cause) { }
		protected Exception(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public class RuntimeException : Exception
	{
		public RuntimeException() { }
		public RuntimeException(string message) : base(message) { }
		public RuntimeException(global::System.Exception cause) : base(cause) { }
		public RuntimeException(string message, global::System.Exception cause) : base(message, cause) { }
		protected RuntimeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public class IllegalArgumentException : RuntimeException
	{
		public IllegalArgumentException() { }
		public IllegalArgumentException(string message) : base(message) { }
	}

	[Serializable]
	public class NumberFormatException : IllegalArgumentException
	{
		public NumberFormatException(string message) : base(message) { }
	}

	[Serializable]
	public class IllegalStateException : RuntimeException
	{
		public IllegalStateException() { }
		public IllegalStateException(string message) : base(message) { }
	}

	[Serializable]
	public class IndexOutOfBoundsException : RuntimeException
	{
		public IndexOutOfBoundsException() { }
		public IndexOutOfBoundsException(string message) : base(message) { }
	}

	[Serializable]
	public class ArrayIndexOutOfBoundsException : IndexOutOfBoundsException
	{
		public ArrayIndexOutOfBoundsException(string message) : base(message) { }
	}

	[Serializable]
	public class NullPointerException : RuntimeException
	{
		public NullPointerException() { }
		public NullPointerException(string message) : base(message) { }
	}

	[Serializable]
	public class ClassCastException : RuntimeException
	{
		public ClassCastException(string message) : base(message) { }
	}

	[Serializable]
	public class ArithmeticException : RuntimeException
	{
		public ArithmeticException(string message) : base(message) { }
	}
}
