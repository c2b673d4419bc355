// Stand-in for ikvm.internal.Serialization: copies an object's fields into and out of a SerializationInfo
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace ikvm.@internal
{
	public static class Serialization
	{
		private static void each(object obj, Action<FieldInfo, string> action)
		{
			for (Type t = obj.GetType(); t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized)
						action(f, t.FullName + "." + f.Name);
		}

		public static void writeObject(object obj, SerializationInfo info)
		{
			each(obj, (f, name) => info.AddValue(name, f.GetValue(obj)));
		}

		public static void readObject(object obj, SerializationInfo info)
		{
			each(obj, (f, name) => f.SetValue(obj, info.GetValue(name, f.FieldType)));
		}
	}
}
