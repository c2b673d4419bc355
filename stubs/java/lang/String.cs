// Stand-in for the Java class library: java.lang.String (static helpers over System.String)
using System;
using System.Globalization;
using System.Text;

namespace java.lang
{
	public static class String
	{
		public static readonly java.util.Comparator CASE_INSENSITIVE_ORDER = new CaseInsensitiveComparator();

		private sealed class CaseInsensitiveComparator : Object, java.util.Comparator
		{
			public int compare(object a, object b)
			{
				string s1 = (string)a, s2 = (string)b;
				for (int i = 0; i < s1.Length && i < s2.Length; i++)
				{
					char c1 = s1[i], c2 = s2[i];
					if (c1 != c2)
					{
						c1 = char.ToLowerInvariant(char.ToUpperInvariant(c1));
						c2 = char.ToLowerInvariant(char.ToUpperInvariant(c2));
						if (c1 != c2)
							return c1 - c2;
					}
				}
				return s1.Length - s2.Length;
			}
		}

		// A Java method called on null throws NullPointerException.
		private static string nn(string thiz)
		{
			if (thiz == null)
				throw new NullPointerException();
			return thiz;
		}

		public static bool instancehelper_equals(string thiz, object obj)
		{
			return nn(thiz).Equals(obj);
		}

		public static bool instancehelper_equalsIgnoreCase(string thiz, string other)
		{
			// A null other returns false before thiz is checked, so a null thiz gives no
			// NullPointerException here as it would in Java.
			return other != null && other.Length == nn(thiz).Length && CASE_INSENSITIVE_ORDER.compare(thiz, other) == 0;
		}

		public static char instancehelper_charAt(string thiz, int index)
		{
			return nn(thiz)[index];
		}

		public static byte[] instancehelper_getBytes(string thiz)
		{
			return Encoding.Default.GetBytes(nn(thiz));
		}

		public static byte[] instancehelper_getBytes(string thiz, string charsetName)
		{
			Encoding e;
			try
			{
				// The charset is looked up before thiz is checked, and a null name becomes
				// UnsupportedEncodingException, where Java throws NullPointerException in both
				// cases.
				e = Encoding.GetEncoding(charsetName);
			}
			catch (ArgumentException)
			{
				throw new java.io.UnsupportedEncodingException(charsetName);
			}
			return e.GetBytes(nn(thiz));
		}

		public static void instancehelper_getChars(string thiz, int srcBegin, int srcEnd, char[] dst, int dstBegin)
		{
			nn(thiz).CopyTo(srcBegin, dst, dstBegin, srcEnd - srcBegin);
		}

		public static int instancehelper_indexOf(string thiz, int ch)
		{
			// The cast keeps only the low 16 bits, so a code point above U+FFFF is not found as a
			// surrogate pair the way Java finds it.
			return nn(thiz).IndexOf((char)ch);
		}

		public static int instancehelper_indexOf(string thiz, string str)
		{
			return nn(thiz).IndexOf(str, StringComparison.Ordinal);
		}

		public static int instancehelper_length(string thiz)
		{
			return nn(thiz).Length;
		}

		public static string instancehelper_replace(string thiz, char oldChar, char newChar)
		{
			return nn(thiz).Replace(oldChar, newChar);
		}

		public static string[] instancehelper_split(string thiz, string regex)
		{
			return java.util.regex.Pattern.compile(regex).split(CharSequence.Cast(nn(thiz)));
		}

		public static bool instancehelper_startsWith(string thiz, string prefix)
		{
			return nn(thiz).StartsWith(prefix, StringComparison.Ordinal);
		}

		public static string instancehelper_substring(string thiz, int begin)
		{
			return nn(thiz).Substring(begin);
		}

		public static string instancehelper_substring(string thiz, int begin, int end)
		{
			return nn(thiz).Substring(begin, end - begin);
		}

		public static string instancehelper_trim(string thiz)
		{
			int b = 0, e = nn(thiz).Length;
			while (b < e && thiz[b] <= ' ')
				b++;
			while (e > b && thiz[e - 1] <= ' ')
				e--;
			return thiz.Substring(b, e - b);
		}

		public static string newhelper(byte[] bytes)
		{
			return Encoding.Default.GetString(bytes);
		}

		// Java's Double.toString: plain between 10^-3 and 10^7, else d.dddEn; shortest round-trip digits.
		public static string valueOf(double d)
		{
			if (double.IsNaN(d))
				return "NaN";
			if (double.IsInfinity(d))
				return d > 0 ? "Infinity" : "-Infinity";
			if (d == 0)
				return 1 / d < 0 ? "-0.0" : "0.0";
			string r = global::System.Math.Abs(d).ToString("R", CultureInfo.InvariantCulture);
			int e = 0, x = r.IndexOf('E');
			if (x >= 0)
			{
				e = int.Parse(r.Substring(x + 1), CultureInfo.InvariantCulture);
				r = r.Substring(0, x);
			}
			int p = r.IndexOf('.');
			if (p < 0)
				p = r.Length;
			else
				r = r.Remove(p, 1);
			int exp = p + e - (r.Length - r.TrimStart('0').Length) - 1;
			string digits = r.Trim('0'), sign = d < 0 ? "-" : "";
			if (exp < -3 || exp >= 7)
				return sign + digits[0] + "." + (digits.Length > 1 ? digits.Substring(1) : "0") + "E" + exp;
			if (exp < 0)
				return sign + "0." + new string('0', -exp - 1) + digits;
			return sign + (digits.Length > exp + 1 ? digits.Substring(0, exp + 1) + "." + digits.Substring(exp + 1) : digits.PadRight(exp + 1, '0') + ".0");
		}
	}
}
