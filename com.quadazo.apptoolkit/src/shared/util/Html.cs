namespace com.quadazo.apptoolkit.shared.util
{
	public sealed class Html
	{
		/// <summary>
		/// Escapes text for use in HTML markup (&amp;, &lt;, &gt;, quotes).
		/// </summary>
		public static string escape(string text)
		{
			return System.Net.WebUtility.HtmlEncode(text);
		}
	}
}
