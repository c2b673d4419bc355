/*
 * Reads a key-exchange XML document into a device key name, a user key name and an encrypted user
 * key. fromXml walks the document with a namespace-aware pull parser. On each KeyName start tag in
 * the XML Signature namespace, or CipherValue start tag in the XML Encryption namespace, it hands
 * the parser to a helper that reads up to the matching end tag. The resulting KeyExchange only
 * holds the three values and returns them through its getters.
 */
using System;
using System.Runtime.CompilerServices;
using com.quadazo.apptoolkit.shared.io;
using com.quadazo.apptoolkit.shared.util;
using com.quadazo.apptoolkit.shared.xml;
using IKVM.Attributes;
using IKVM.Runtime;
using java.lang;
namespace com.quadazo.apptoolkit.shared.drm
{
    public sealed class KeyExchange : java.lang.Object
    {
        private const string NS_KEYEXCHANGE = "http://www.daisy.org/DRM/2005/KeyExchange";
        /// <summary>
        /// Namespace a KeyName element must carry to be recognised.
        /// </summary>
        private const string NS_DSIG = "http://www.w3.org/2000/09/xmldsig#";
        /// <summary>
        /// Namespace a CipherValue element must carry to be recognised.
        /// </summary>
        private const string NS_DENC = "http://www.w3.org/2001/04/xmlenc#";
        private const string TAG_CIPHERVALUE = "CipherValue";
        private const string TAG_KEYINFO = "KeyInfo";
        private const string TAG_KEYNAME = "KeyName";
        private const string TAG_KEYPAIR = "KeyPair";
        [Modifiers(Modifiers.Private | Modifiers.Final)]
        private string mDeviceKeyName;
        [Modifiers(Modifiers.Private | Modifiers.Final)]
        private string mUserKeyName;
        /// <summary>
        /// Held and returned by reference as given to the constructor, so callers share the same
        /// array.
        /// </summary>
        [Modifiers(Modifiers.Private | Modifiers.Final)]
        private byte[] mUserKeyEncryptedDer;

        public string getUserKeyName()
        {
            return this.mUserKeyName;
        }

        public string getDeviceKeyName()
        {
            return this.mDeviceKeyName;
        }

        public byte[] getUserKeyEncryptedDer()
        {
            return this.mUserKeyEncryptedDer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Throws(new string[] {"com.quadazo.apptoolkit.shared.xml.XmlPullParserException", "java.io.IOException"})]
        [LineNumberTable(new byte[] {0, 98, 135, 100, 105, 100, 103, 103, 122, 162, 103, 100})]
        private static string processKeyName(XmlPullParser parser)
        {
            // Collects text until the closing KeyName element.
            string str = (string)null;
            // Starts from the current event, normally the KeyName start tag, and keeps only the
            // last text event, so text split across several events yields its final piece; with no
            // text the result is null.
            int eventType = parser.getEventType();
            do
            {
                if (eventType == XmlPullParser.__Fields.TEXT)
                {
                    str = parser.getText();
                }
                else if (eventType == XmlPullParser.__Fields.END_TAG)
                {
                    string @namespace = parser.getNamespace();
                    string name = parser.getName();
                    // Stops on the matching end tag and leaves the parser there; an end tag with
                    // another namespace or name is passed over.
                    if (java.lang.String.instancehelper_equals(NS_DSIG, @namespace) && java.lang.String.instancehelper_equals(TAG_KEYNAME, name))
                        break;
                }
                eventType = parser.next();
            }
            while (eventType != XmlPullParser.__Fields.END_DOCUMENT);
            return str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Throws(new string[] {"com.quadazo.apptoolkit.shared.xml.XmlPullParserException", "java.io.IOException"})]
        [LineNumberTable(new byte[] {18, 98, 135, 100, 105, 100, 103, 103, 122, 162, 103, 100})]
        private static byte[] processCipherValue(XmlPullParser parser)
        {
            string str = (string)null;
            int eventType = parser.getEventType();
            do
            {
                if (eventType == XmlPullParser.__Fields.TEXT)
                {
                    // As in processKeyName, later text replaces earlier text.
                    str = parser.getText();
                }
                else if (eventType == XmlPullParser.__Fields.END_TAG)
                {
                    string @namespace = parser.getNamespace();
                    string name = parser.getName();
                    if (java.lang.String.instancehelper_equals(NS_DENC, @namespace) && java.lang.String.instancehelper_equals(TAG_CIPHERVALUE, name))
                        break;
                }
                eventType = parser.next();
            }
            while (eventType != XmlPullParser.__Fields.END_DOCUMENT);
            // The collected text, or null if none was found, goes to Base64.decode to produce the
            // key bytes.
            return Base64.decode(str, 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [LineNumberTable(new byte[] {159, 170, 104, 103, 103, 103})]
        public KeyExchange(string deviceKeyName, string userKeyName, byte[] userKeyEncryptedDer)
        {
            this.mDeviceKeyName = deviceKeyName;
            this.mUserKeyName = userKeyName;
            this.mUserKeyEncryptedDer = userKeyEncryptedDer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Throws(new string[] {"com.quadazo.apptoolkit.shared.xml.XmlPullParserException", "java.io.IOException"})]
        [LineNumberTable(new byte[] {37, 98, 98, 98, 103, 108, 103, 136, 104, 104, 104, 124, 99, 137, 137, 124, 167, 104, 104})]
        public static KeyExchange fromXml(Reader @in)
        {
            string deviceKeyName = (string)null;
            string userKeyName = (string)null;
            byte[] userKeyEncryptedDer = null;
            // Namespace processing must be on for getNamespace to return the namespace URIs
            // compared below.
            KXmlParser parser = new KXmlParser(null);
            parser.setFeature("http://xmlpull.org/v1/doc/features.html#process-namespaces", true);
            parser.setInput(@in);
            int eventType = parser.getEventType();
            do
            {
                if (eventType == XmlPullParser.__Fields.START_TAG)
                {
                    string @namespace = parser.getNamespace();
                    string name = parser.getName();
                    if (java.lang.String.instancehelper_equals(NS_DSIG, @namespace) && java.lang.String.instancehelper_equals(TAG_KEYNAME, name))
                    {
                        // Order decides meaning: the first KeyName fills the device key name and
                        // every later one overwrites the user key name. Example: names A, B, C in
                        // document order give device A and user C.
                        if (deviceKeyName == null)
                            deviceKeyName = KeyExchange.processKeyName(parser);
                        else
                            userKeyName = KeyExchange.processKeyName(parser);
                    }
                    else if (java.lang.String.instancehelper_equals(NS_DENC, @namespace) && java.lang.String.instancehelper_equals(TAG_CIPHERVALUE, name))
                        userKeyEncryptedDer = KeyExchange.processCipherValue(parser);
                }
                // Moves past the end tag where a helper stopped, or to the next event otherwise.
                eventType = parser.next();
            }
            while (eventType != XmlPullParser.__Fields.END_DOCUMENT);
            // Elements that were not found leave their values null; nothing is checked before
            // construction.
            return new KeyExchange(deviceKeyName, userKeyName, userKeyEncryptedDer);
        }
    }
}
