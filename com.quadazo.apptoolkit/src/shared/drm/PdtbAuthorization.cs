/*
 * Holds three values read from a PDTB authorization XML document: the book's uid, the user key
 * name and the encrypted content key bytes. fromXml runs a namespace-aware pull parser over the
 * whole document, and on a Book, KeyInfo or ContentKey start tag it either reads the attribute or
 * hands the parser to a helper. Each helper consumes events up to its matching end tag, or to the
 * end of the document if that tag never comes, and returns the value. processKeyInfo calls
 * processKeyName and processContentKey calls processCipherValue in the same way, so all of them
 * share one parser position. The fields are set only in the constructor, and nothing is validated,
 * so any of them can be null.
 */
#pragma warning disable 1591

namespace com.quadazo.apptoolkit.shared.drm
{
	/// <summary>
	///  Represents PDTB authorization object. 
	/// </summary>
	public sealed partial class PdtbAuthorization : java.lang.Object
	{
		private const string ATTR_UID = "uid";
		
		/// <summary>
		/// Namespace of Book and ContentKey; processContentKey also checks its closing ContentKey
		/// tag against it.
		/// </summary>
		private const string NS_BOOKAUTHORIZATION = "http://www.daisy.org/DRM/2005/BookAuthorization";
		
		/// <summary>
		/// XML Signature namespace; KeyInfo and KeyName match only inside it, so elements with
		/// those local names in another namespace are ignored.
		/// </summary>
		private const string NS_DSIG = "http://www.w3.org/2000/09/xmldsig#";
		
		/// <summary>
		/// XML Encryption namespace, which CipherValue has to be in both on entry and on its
		/// closing tag.
		/// </summary>
		private const string NS_ENC = "http://www.w3.org/2001/04/xmlenc#";
		
		private const string TAG_BOOK = "Book";
		
		private const string TAG_CIPHERVALUE = "CipherValue";
		
		private const string TAG_CONTENTKEY = "ContentKey";
		
		private const string TAG_KEYINFO = "KeyInfo";
		
		private const string TAG_KEYNAME = "KeyName";
		
		/// <summary>
		/// Taken from the uid attribute of Book; null when there is no Book element or the
		/// attribute is missing, and the last Book wins if several appear.
		/// </summary>
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
		private string mContentId;
		
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
		private string mUserKeyName;
		
		/// <summary>
		/// Base64-decoded CipherValue bytes; getContentKeyEncrypted returns this array itself, so a
		/// caller's changes to it show up in this object.
		/// </summary>
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
		private byte[] mContentKeyEncrypted;
		
		public string getUserKeyName()
		{
			return this.mUserKeyName;
		}
		
		public byte[] getContentKeyEncrypted()
		{
			return this.mContentKeyEncrypted;
		}

        /// <summary>
        /// Scans from the current position up to the closing dsig:KeyName tag. If several text
        /// events come before the end tag, only the last one is kept. Returns null when there is no text.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Throws(new string[] { "com.quadazo.apptoolkit.shared.xml.XmlPullParserException", "java.io.IOException" })]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 3, 98, 135, 100, 105, 100, 103, 103, 122, 162, 103, 100 })]
		private static string processKeyName(global::com.quadazo.apptoolkit.shared.xml.XmlPullParser parser)
		{
			string text = null;
			// On entry the current event is the KeyName start tag, so the first pass matches
			// neither branch and simply advances.
			int eventType = parser.getEventType();
			do
			{
				if (eventType == global::com.quadazo.apptoolkit.shared.xml.XmlPullParser.__Fields.TEXT)
				{
					text = parser.getText();
				}
				else if (eventType == global::com.quadazo.apptoolkit.shared.xml.XmlPullParser.__Fields.END_TAG)
				{
					string @namespace = parser.getNamespace();
					string name = parser.getName();
					if (global::java.lang.String.instancehelper_equals(NS_DSIG, @namespace) && global::java.lang.String.instancehelper_equals(TAG_KEYNAME, name))
					{
						break;
					}
				}
				eventType = parser.next();
			}
			while (eventType != global::com.quadazo.apptoolkit.shared.xml.XmlPullParser.__Fields.END_DOCUMENT);
			return text;
		}

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Throws(new string[] { "com.quadazo.apptoolkit.shared.xml.XmlPullParserException", "java.io.IOException" })]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 43, 98, 135, 100, 105, 100, 103, 103, 122, 162, 103, 100 })]
		private static byte[] processCipherValue(global::com.quadazo.apptoolkit.shared.xml.XmlPullParser parser)
		{
			// Collects the CipherValue text the same way processKeyName does, keeping only the
			// last text event seen before the closing enc:CipherValue tag.
			string text = null;
			int eventType = parser.getEventType();
			do
			{
				if (eventType == global::com.quadazo.apptoolkit.shared.xml.XmlPullParser.__Fields.TEXT)
				{
					text = parser.getText();
				}
				else if (eventType == global::com.quadazo.apptoolkit.shared.xml.XmlPullParser.__Fields.END_TAG)
				{
					string @namespace = parser.getNamespace();
					string name = parser.getName();
					if (global::java.lang.String.instancehelper_equals(NS_ENC, @namespace) && global::java.lang.String.instancehelper_equals(TAG_CIPHERVALUE, name))
					{
						break;
					}
				}
				eventType = parser.next();
			}
			while (eventType != global::com.quadazo.apptoolkit.shared.xml.XmlPullParser.__Fields.END_DOCUMENT);
			// Decodes with flags 0; for example, the text "AAEC" becomes the three bytes 0, 1 and
			// 2.
			return global::com.quadazo.apptoolkit.shared.util.Base64.decode(text, 0);
		}

        /// <summary>
        /// Scans until the closing dsig:KeyInfo tag. Only dsig:KeyName
        /// children count. If several appear, the last one wins; null is returned when there are
        /// none.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Throws(new string[] { "com.quadazo.apptoolkit.shared.xml.XmlPullParserException", "java.io.IOException" })]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 21, 98, 135, 100, 103, 103, 122, 135, 102, 103, 103, 122, 162, 103, 103 })]
		private static string processKeyInfo(global::com.quadazo.apptoolkit.shared.xml.XmlPullParser parser)
		{
			string text = null;
			int eventType = parser.getEventType();
			do
			{
				if (eventType == global::com.quadazo.apptoolkit.shared.xml.XmlPullParser.__Fields.START_TAG)
				{
					string @namespace = parser.getNamespace();
					string name = parser.getName();
					if (global::java.lang.String.instancehelper_equals(NS_DSIG, @namespace) && global::java.lang.String.instancehelper_equals(TAG_KEYNAME, name))
					{
						// processKeyName returns with the parser on the KeyName end tag, so the
						// next() below moves past it and scanning continues inside KeyInfo.
						text = global::com.quadazo.apptoolkit.shared.drm.PdtbAuthorization.processKeyName(parser);
					}
				}
				else if (eventType == global::com.quadazo.apptoolkit.shared.xml.XmlPullParser.__Fields.END_TAG)
				{
					string @namespace = parser.getNamespace();
					string name = parser.getName();
					if (global::java.lang.String.instancehelper_equals(NS_DSIG, @namespace) && global::java.lang.String.instancehelper_equals(TAG_KEYINFO, name))
					{
						break;
					}
				}
				eventType = parser.next();
			}
			while (eventType != global::com.quadazo.apptoolkit.shared.xml.XmlPullParser.__Fields.END_DOCUMENT);
			return text;
		}

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Throws(new string[] { "com.quadazo.apptoolkit.shared.xml.XmlPullParserException", "java.io.IOException" })]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 61, 98, 135, 100, 103, 103, 122, 135, 102, 103, 103, 122, 162, 103, 103 })]
		private static byte[] processContentKey(global::com.quadazo.apptoolkit.shared.xml.XmlPullParser parser)
		{
			// Scans to the closing ContentKey tag in the BookAuthorization namespace and decodes
			// every enc:CipherValue it meets, so the last one wins; null is returned when there is
			// none.
			byte[] array = null;
			int eventType = parser.getEventType();
			do
			{
				if (eventType == global::com.quadazo.apptoolkit.shared.xml.XmlPullParser.__Fields.START_TAG)
				{
					string @namespace = parser.getNamespace();
					string name = parser.getName();
					if (global::java.lang.String.instancehelper_equals(NS_ENC, @namespace) && global::java.lang.String.instancehelper_equals(TAG_CIPHERVALUE, name))
					{
						// processCipherValue leaves the parser on the CipherValue end tag, so that
						// element's text is not examined again here.
						array = global::com.quadazo.apptoolkit.shared.drm.PdtbAuthorization.processCipherValue(parser);
					}
				}
				else if (eventType == global::com.quadazo.apptoolkit.shared.xml.XmlPullParser.__Fields.END_TAG)
				{
					string @namespace = parser.getNamespace();
					string name = parser.getName();
					if (global::java.lang.String.instancehelper_equals(NS_BOOKAUTHORIZATION, @namespace) && global::java.lang.String.instancehelper_equals(TAG_CONTENTKEY, name))
					{
						break;
					}
				}
				eventType = parser.next();
			}
			while (eventType != global::com.quadazo.apptoolkit.shared.xml.XmlPullParser.__Fields.END_DOCUMENT);
			return array;
		}

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 159, 173, 104, 103, 103, 103 })]
		public PdtbAuthorization(string contentId, string userKeyName, byte[] contentKeyEncrypted)
		{
			// Stores the values as given, with no null or length checks.
			this.mContentId = contentId;
			this.mUserKeyName = userKeyName;
			this.mContentKeyEncrypted = contentKeyEncrypted;
		}
		
		public string getContentId()
		{
			return this.mContentId;
		}

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 84, 98, 98, 98, 103, 108, 103, 136, 104, 104, 104, 124, 111, 124, 105, 124, 167, 104, 104 })]
		[global::IKVM.Attributes.Throws(new string[] { "com.quadazo.apptoolkit.shared.xml.XmlPullParserException", "java.io.IOException" })]
		public static global::com.quadazo.apptoolkit.shared.drm.PdtbAuthorization fromXml(global::com.quadazo.apptoolkit.shared.io.Reader @in)
		{
			// Each result starts null and is overwritten every time its element appears, so a
			// repeated element leaves the value from its last occurrence.
			string contentId = null;
			string userKeyName = null;
			byte[] contentKeyEncrypted = null;
			global::com.quadazo.apptoolkit.shared.xml.KXmlParser kXmlParser = new global::com.quadazo.apptoolkit.shared.xml.KXmlParser(null);
			// Every element is matched by namespace URI plus local name; without namespace
			// processing getNamespace returns an empty string and nothing here would match.
			kXmlParser.setFeature("http://xmlpull.org/v1/doc/features.html#process-namespaces", true);
			kXmlParser.setInput(@in);
			// Right after setInput the event is START_DOCUMENT, so the first pass matches nothing
			// and only advances.
			int eventType = kXmlParser.getEventType();
			while (true)
			{
				if (eventType == global::com.quadazo.apptoolkit.shared.xml.XmlPullParser.__Fields.START_TAG)
				{
					string @namespace = kXmlParser.getNamespace();
					string name = kXmlParser.getName();
					if (global::java.lang.String.instancehelper_equals("http://www.daisy.org/DRM/2005/BookAuthorization", @namespace) && global::java.lang.String.instancehelper_equals("Book", name))
					{
						contentId = kXmlParser.getAttributeValue(null, "uid");
					}
					else if (global::java.lang.String.instancehelper_equals("http://www.w3.org/2000/09/xmldsig#", @namespace) && global::java.lang.String.instancehelper_equals("KeyInfo", name))
					{
						// The helper leaves the parser on the KeyInfo end tag, so this loop never
						// sees the KeyName start tags inside it.
						userKeyName = global::com.quadazo.apptoolkit.shared.drm.PdtbAuthorization.processKeyInfo(kXmlParser);
					}
					else if (global::java.lang.String.instancehelper_equals("http://www.daisy.org/DRM/2005/BookAuthorization", @namespace) && global::java.lang.String.instancehelper_equals("ContentKey", name))
					{
						contentKeyEncrypted = global::com.quadazo.apptoolkit.shared.drm.PdtbAuthorization.processContentKey(kXmlParser);
					}
				}
				eventType = kXmlParser.next();
				// The loop ends only at END_DOCUMENT. A document without the expected elements
				// still yields an object, with null fields.
				if (eventType == global::com.quadazo.apptoolkit.shared.xml.XmlPullParser.__Fields.END_DOCUMENT)
				{
					break;
				}
			}
			return new global::com.quadazo.apptoolkit.shared.drm.PdtbAuthorization(contentId, userKeyName, contentKeyEncrypted);
		}
	}
}
