// Stand-in for IKVM.Runtime: ByteCodeHelper.MapException, which maps a caught .NET exception to a Java one
using System;

namespace IKVM.Runtime
{
	public static class ByteCodeHelper
	{
		public enum MapFlags
		{
			None = 0,
			NoRemapping = 1,
			Unused = 2
		}

		// Unless NoRemapping is set, .NET runtime exceptions first become their Java equivalents; the
		// result is the exception as a T, or null when it is not one.
		public static T MapException<T>(Exception x, MapFlags mode) where T : Exception
		{
			if ((mode & MapFlags.NoRemapping) == 0)
			{
				if (x is NullReferenceException)
					x = new java.lang.NullPointerException(x.Message);
				else if (x is InvalidCastException)
					x = new java.lang.ClassCastException(x.Message);
				else if (x is IndexOutOfRangeException)
					x = new java.lang.ArrayIndexOutOfBoundsException(x.Message);
				else if (x is ArithmeticException && !(x is OverflowException))
					x = new java.lang.ArithmeticException(x.Message);
			}
			return x as T;
		}
	}
}
