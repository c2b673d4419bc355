namespace com.quadazo.apptoolkit.shared.xml
{
	/// <summary>
	/// The part of the XmlPull v1 parser API that the toolkit uses.
	/// </summary>
	public interface XmlPullParser
	{
		/// <summary>
		/// The interface's constants, held in a nested class as IKVM does.
		/// </summary>
		public static class __Fields
		{
			public const int START_DOCUMENT = 0;
			public const int END_DOCUMENT = 1;
			public const int START_TAG = 2;
			public const int END_TAG = 3;
			public const int TEXT = 4;
			public const string FEATURE_PROCESS_NAMESPACES = "http://xmlpull.org/v1/doc/features.html#process-namespaces";
		}

		void setFeature(string name, bool state);
		void setInput(com.quadazo.apptoolkit.shared.io.Reader @in);
		int getEventType();
		int next();
		int nextTag();
		string getName();
		string getNamespace();
		string getText();
		string getAttributeValue(string @namespace, string name);
		void require(int type, string @namespace, string name);
	}
}
