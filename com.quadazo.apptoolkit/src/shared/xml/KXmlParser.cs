using System.Xml;
using static com.quadazo.apptoolkit.shared.xml.XmlPullParser.__Fields;

namespace com.quadazo.apptoolkit.shared.xml
{
	/// <summary>
	/// XmlPull parser over System.Xml's reader. Comments, processing instructions and the document
	/// type are passed over; only the five predefined entities and character references are known.
	/// </summary>
	public sealed class KXmlParser : java.lang.Object, XmlPullParser
	{
		private bool mNamespaces;
		private XmlTextReader mReader;
		private int mEventType;
		// Set on the start tag of an empty element, whose end tag next() then reports.
		private bool mPendingEnd;

		/// <summary>
		/// Callers always pass null.
		/// </summary>
		public KXmlParser(object unused)
		{
		}

		private sealed class Input : System.IO.TextReader
		{
			private com.quadazo.apptoolkit.shared.io.Reader mIn;

			public Input(com.quadazo.apptoolkit.shared.io.Reader @in)
			{
				mIn = @in;
			}

			public override int Read(char[] buffer, int index, int count)
			{
				return System.Math.Max(mIn.read(buffer, index, count), 0);
			}
		}

		public void setFeature(string name, bool state)
		{
			if (name != FEATURE_PROCESS_NAMESPACES)
				throw new XmlPullParserException("unsupported feature: " + name);
			mNamespaces = state;
		}

		public void setInput(com.quadazo.apptoolkit.shared.io.Reader @in)
		{
			mReader = new XmlTextReader(new Input(@in));
			mReader.Namespaces = mNamespaces;
			mReader.DtdProcessing = DtdProcessing.Ignore;
			mReader.EntityHandling = EntityHandling.ExpandEntities;
			mReader.XmlResolver = null;
			mEventType = START_DOCUMENT;
			mPendingEnd = false;
		}

		public int getEventType()
		{
			return mEventType;
		}

		public int next()
		{
			if (mPendingEnd)
			{
				mPendingEnd = false;
				return mEventType = END_TAG;
			}
			try
			{
				while (mReader.Read())
				{
					switch (mReader.NodeType)
					{
						case XmlNodeType.Element:
							mPendingEnd = mReader.IsEmptyElement;
							return mEventType = START_TAG;
						case XmlNodeType.EndElement:
							return mEventType = END_TAG;
						case XmlNodeType.Text:
						case XmlNodeType.CDATA:
						case XmlNodeType.SignificantWhitespace:
							return mEventType = TEXT;
						case XmlNodeType.Whitespace:
							// Whitespace outside the root element is not reported.
							if (mReader.Depth > 0)
								return mEventType = TEXT;
							break;
					}
				}
			}
			catch (XmlException e)
			{
				throw new XmlPullParserException(e.Message);
			}
			return mEventType = END_DOCUMENT;
		}

		/// <summary>
		/// Skips whitespace text and fails unless a start or end tag follows.
		/// </summary>
		public int nextTag()
		{
			if (next() == TEXT && getText().Trim().Length == 0)
				next();
			if (mEventType != START_TAG && mEventType != END_TAG)
				throw new XmlPullParserException("expected start or end tag");
			return mEventType;
		}

		public string getName()
		{
			return mNamespaces ? mReader.LocalName : mReader.Name;
		}

		public string getNamespace()
		{
			return mNamespaces ? mReader.NamespaceURI : "";
		}

		public string getText()
		{
			return mReader.Value;
		}

		public string getAttributeValue(string @namespace, string name)
		{
			return @namespace == null ? mReader.GetAttribute(name) : mReader.GetAttribute(name, @namespace);
		}

		public void require(int type, string @namespace, string name)
		{
			if (type != mEventType || (@namespace != null && @namespace != getNamespace()) || (name != null && name != getName()))
				throw new XmlPullParserException("expected event " + type + " " + name + " but was " + mEventType + " " + getName());
		}
	}
}
