// Stand-in for the Java class library: java.util.regex.Pattern
using System.Text.RegularExpressions;

namespace java.util.regex
{
	public sealed class Pattern : java.lang.Object
	{
		private readonly Regex regex;

		private Pattern(string regex)
		{
			// Java groups never add pieces to a split, so groups don't capture.
			this.regex = new Regex(regex, RegexOptions.ExplicitCapture);
		}

		public static Pattern compile(string regex)
		{
			return new Pattern(regex);
		}

		// Java's split: no match gives the input itself; otherwise trailing empty pieces are dropped.
		public string[] split(java.lang.CharSequence input)
		{
			string[] parts = regex.Split(input.ToString());
			int n = parts.Length;
			if (n == 1)
				return parts;
			while (n > 0 && parts[n - 1].Length == 0)
				n--;
			System.Array.Resize(ref parts, n);
			return parts;
		}
	}
}
