// Stand-in for the Java class library: java.lang.System, Math, Thread, Void, Runtime
using System;

namespace java.lang
{
	public static class System
	{
		public static readonly java.io.PrintStream @out = new java.io.PrintStream();

		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static long currentTimeMillis()
		{
			return (long)(DateTime.UtcNow - Epoch).TotalMilliseconds;
		}

		// The natives of a library are bound when its stand-in assembly is referenced, so there is nothing to load.
		public static void loadLibrary(string libname)
		{
		}
	}

	public static class Math
	{
		public static int min(int a, int b)
		{
			return a < b ? a : b;
		}
	}

	public class Thread : Object
	{
		private readonly Runnable target;

		public Thread(Runnable target)
		{
			this.target = target;
		}

		// A Java thread keeps the process alive and, when its task throws, prints the exception and dies alone.
		public void start()
		{
			new global::System.Threading.Thread(() =>
			{
				try
				{
					target.run();
				}
				catch (global::System.Exception e)
				{
					Console.Error.WriteLine("Exception in thread: " + e);
				}
			}).Start();
		}

		public static void sleep(long millis)
		{
			global::System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(millis));
		}
	}

	public sealed class Void : Object
	{
		private Void()
		{
		}
	}

	public class Runtime : Object
	{
		private Runtime()
		{
		}
	}
}
