// Stand-in for the Java class library: java.lang.Integer
using System.Globalization;

namespace java.lang
{
	public sealed class Integer : Object
	{
		private readonly int value;

		public Integer(int value)
		{
			this.value = value;
		}

		public static Integer valueOf(int i)
		{
			// Always a new object, whereas Java reuses cached instances for -128 to 127.
			return new Integer(i);
		}

		// As parseInt: decimal with an optional sign, nothing else (no whitespace).
		public static Integer valueOf(string s)
		{
			if (s == null || !int.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int i))
				throw new NumberFormatException(s == null ? "null" : "For input string: \"" + s + "\"");
			return new Integer(i);
		}

		public static string toString(int i)
		{
			return i.ToString(CultureInfo.InvariantCulture);
		}

		public int intValue()
		{
			return value;
		}

		public string toString()
		{
			return toString(value);
		}

		public override string ToString()
		{
			return toString(value);
		}

		public override bool Equals(object obj)
		{
			return obj is Integer i && i.value == value;
		}

		public override int GetHashCode()
		{
			return value;
		}
	}
}
