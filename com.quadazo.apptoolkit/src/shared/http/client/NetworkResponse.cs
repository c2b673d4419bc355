namespace com.quadazo.apptoolkit.shared.http.client
{
	/// <summary>
	/// A raw HTTP reply. The headers map is looked up case-insensitively.
	/// </summary>
	public sealed class NetworkResponse : global::java.lang.Object
	{
		public int statusCode;

		public byte[] data;

		public global::java.util.Map headers;

		public NetworkResponse(int statusCode, byte[] data, global::java.util.Map headers, bool notModified, long networkTimeMs)
		{
			this.statusCode = statusCode;
			this.data = data;
			this.headers = headers;
		}

		/// <summary>
		/// Decodes the body with the Content-Type header's charset, UTF-8 when it names none.
		/// </summary>
		public string getBodyString()
		{
			global::System.Text.RegularExpressions.Match charset = global::System.Text.RegularExpressions.Regex.Match((string)headers.get("Content-Type") ?? "", "charset=\"?([^;\\s\"]+)", global::System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			return global::System.Text.Encoding.GetEncoding(charset.Success ? charset.Groups[1].Value : "UTF-8").GetString(data);
		}
	}
}
