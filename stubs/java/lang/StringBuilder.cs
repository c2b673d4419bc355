// Stand-in for the Java class library: java.lang.StringBuilder, CharSequence
namespace java.lang
{
	public sealed class StringBuilder : Object
	{
		private readonly global::System.Text.StringBuilder sb;

		public StringBuilder()
		{
			sb = new global::System.Text.StringBuilder();
		}

		public StringBuilder(int capacity)
		{
			sb = new global::System.Text.StringBuilder(capacity);
		}

		public StringBuilder append(string s)
		{
			sb.Append(s ?? "null");
			return this;
		}

		public StringBuilder append(char c)
		{
			sb.Append(c);
			return this;
		}

		// end is exclusive, as in Java.
		public StringBuilder append(CharSequence s, int start, int end)
		{
			sb.Append(s.ToString(), start, end - start);
			return this;
		}

		public string toString()
		{
			return sb.ToString();
		}

		public override string ToString()
		{
			return sb.ToString();
		}
	}

	// IKVM's form of the CharSequence interface: a value that wraps a string or other sequence.
	public struct CharSequence
	{
		private object __ref;

		public static CharSequence Cast(object o)
		{
			CharSequence cs;
			cs.__ref = o;
			return cs;
		}

		public override string ToString()
		{
			return __ref == null ? "null" : __ref.ToString();
		}
	}
}
