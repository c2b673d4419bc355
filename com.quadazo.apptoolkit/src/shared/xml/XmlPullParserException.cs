namespace com.quadazo.apptoolkit.shared.xml
{
	/// <summary>
	/// Thrown for input that is not well-formed XML or that is not what the caller required.
	/// </summary>
	[global::System.Serializable]
	public class XmlPullParserException : global::java.lang.Exception
	{
		public XmlPullParserException()
		{
		}

		public XmlPullParserException(string message) : base(message)
		{
		}
	}
}
