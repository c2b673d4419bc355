// Stand-in for the Java class library: java.io.Serializable (an IKVM ghost interface: a struct wrapping the object)
using System;

namespace java.io
{
	public struct Serializable
	{
		public object __n419d09ce27d40ccf8a2fb2a7;

		public interface __Interface
		{
		}

		public static Serializable Cast(object o)
		{
			if (o != null && !(o is __Interface))
				throw new InvalidCastException();
			Serializable s;
			s.__n419d09ce27d40ccf8a2fb2a7 = o;
			return s;
		}
	}
}
