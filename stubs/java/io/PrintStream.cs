// Stand-in for the Java class library: java.io.PrintStream (java.lang.System.out)
using System;

namespace java.io
{
	public class PrintStream
	{
		internal PrintStream() { }

		public void println(string x)
		{
			Console.Out.WriteLine(x);
		}
	}
}
