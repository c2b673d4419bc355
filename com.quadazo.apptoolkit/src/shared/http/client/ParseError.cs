namespace com.quadazo.apptoolkit.shared.http.client
{
	/// <summary>
	/// A reply whose body could not be parsed.
	/// </summary>
	[global::System.Serializable]
	public class ParseError : HttpClientError
	{
		public ParseError(global::java.lang.Throwable cause) : base(cause)
		{
		}
	}
}
