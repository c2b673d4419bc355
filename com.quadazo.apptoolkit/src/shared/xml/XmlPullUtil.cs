namespace com.quadazo.apptoolkit.shared.xml
{
    using System.Runtime.CompilerServices;

    using IKVM.Attributes;

    using global::java.io;
    using global::java.lang;
    using global::java.util;

    using Runtime = global::java.lang.Runtime;

    /// <summary>
    /// See https://developer.android.com/training/basics/network-ops/xml and
    /// http://www.xmlpull.org/v1/doc/api/org/xmlpull/v1/XmlPullParser.html for details!
    /// </summary>
    public sealed class XmlPullUtil : java.lang.Object
    {
        /// <summary>
        /// Get the value of the current node, which may be either a text field
        /// or an empty element.
        /// 
        /// This function expects parser.getEventType() to return START_TAG. If
        /// there is a text field the parser will be advanced to the next tag.
        /// If there is no text field the parser will already be sitting on the
        /// next tag after an empty element.
        /// </summary>
        [LineNumberTable(new byte[] { 159, 171, 102, 105, 103, 135 })]
        [MethodImpl(MethodImplOptions.NoInlining)]
        [ThrowsAttribute(new string[] {
        "java.io.IOException", 
        "com.quadazo.apptoolkit.shared.xml.XmlPullParserException"})]
        public static string readText(XmlPullParser parser)
        {
            // Stays empty when the element has no text, so an empty element and an element with
            // empty text both return the empty string.
            string str = "";
            // Any event other than TEXT leaves the parser where next() stopped, which is already past
            // an empty element.
            if (parser.next() == XmlPullParser.__Fields.TEXT)
            {
                str = parser.getText();
                // Moves on from the text to the following tag, so the caller always resumes on a
                // tag, whichever branch ran.
                parser.nextTag();
            }
            return str;
        }

        /// <summary>
        /// If current node is a start tag and not an empty node, skip it and all
        /// children (whether empty or not), returning after the matching end tag.
        /// </summary>
        [LineNumberTable(new byte[] { 159, 153, 105, 139, 98, 99, 151, 100, 130, 100, 162 })]
        [MethodImpl(MethodImplOptions.NoInlining)]
        [ThrowsAttribute(new string[] {
        "com.quadazo.apptoolkit.shared.xml.XmlPullParserException", 
        "java.io.IOException"})]
        public static void skip(XmlPullParser parser)
        {
            // Only a start tag can be skipped, because the depth count below assumes the current
            // tag is already open.
            if (parser.getEventType() != XmlPullParser.__Fields.START_TAG)
            {
                throw new IllegalStateException();
            }
            // Depth of open elements, counting the current one. The loop returns on the end tag
            // that brings it to 0. For <a><b/>x</a> started on a, depth goes 1, 2, 1, stays at 1
            // for the text, then 0 on </a>.
            int depth = 1;
            while (depth != 0)
            {
                int eventType = parser.next();
                if (eventType != XmlPullParser.__Fields.START_TAG)
                {
                    if (eventType != XmlPullParser.__Fields.END_TAG)
                    {
                        continue;
                    }
                    depth--;
                }
                else
                {
                    depth++;
                }
            }
        }

        /// <summary>
        /// Private constructor: the class only offers static helpers.
        /// </summary>
        [LineNumberTable(new byte[] { 159, 148, 104 })]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XmlPullUtil()
        {
        }
    }
}
