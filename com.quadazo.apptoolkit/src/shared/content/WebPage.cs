/*
 * Holds a web page's name and URL as an immutable pair; both values are set once by the
 * constructor and are only read through the getters.
 */
using System;
using System.Runtime.CompilerServices;
using IKVM.Attributes;
using IKVM.Runtime;
using java.lang;
namespace com.quadazo.apptoolkit.shared.content
{
    public sealed class WebPage : java.lang.Object
    {
        [Modifiers(Modifiers.Private | Modifiers.Final)]
        private string mName;
        [Modifiers(Modifiers.Private | Modifiers.Final)]
        private string mUrl;

        public string getUrl()
        {
            return this.mUrl;
        }

        public string getName()
        {
            return this.mName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [LineNumberTable(new byte[] {159, 152, 104, 103, 103})]
        public WebPage(string name, string url)
        {
            // Values are stored as given, with no null or format check.
            this.mName = name;
            this.mUrl = url;
        }
    }
}
