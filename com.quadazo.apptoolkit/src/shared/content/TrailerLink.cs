/*
 * Holds one trailer reference as three strings and moves it to and from a JSON object through the
 * streaming reader and writer, while .NET serialization is handed to the IKVM helpers. fromJson
 * reads the three keys in whatever order they come and passes them to the constructor, which
 * rejects a null in any of them. writeJson writes them back in a fixed order, so a link written
 * and read again keeps all three values.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using ikvm.@internal;
using IKVM.Attributes;
using IKVM.Runtime;
using java.io;
using java.lang;
using System.Security;
using com.quadazo.apptoolkit.shared.json.stream;
namespace com.quadazo.apptoolkit.shared.content
{
    /// <summary>
    /// An immutable trailer reference: type, source name and URL, all non-null.
    /// </summary>
    [Implements(new string[] {"java.io.Serializable"})]
    [System.Serializable]
    public sealed class TrailerLink : java.lang.Object, Serializable.__Interface, ISerializable
    {
        [Modifiers(Modifiers.Private | Modifiers.Final)]
        private string type;
        // Stored under the JSON key source_name, so the field name and the key spelling differ and
        // both methods must keep the underscore form.
        [Modifiers(Modifiers.Private | Modifiers.Final)]
        private string sourceName;
        [Modifiers(Modifiers.Private | Modifiers.Final)]
        private string url;
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Throws(new string[] {"java.io.IOException"})]
        [LineNumberTable(new byte[] {159, 191, 103, 108, 109, 108, 109, 108, 109, 103})]
        public void writeJson(JsonWriter @out)
        {
            // Key names must match the ones fromJson reads, or round-tripped data loses fields.
            @out.beginObject();
            // Keys are written in the order type, source_name, url; fromJson does not rely on this
            // order.
            @out.name("type");
            @out.value(this.type);
            @out.name("source_name");
            @out.value(this.sourceName);
            @out.name("url");
            @out.value(this.url);
            @out.endObject();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Throws(new string[] {"java.io.IOException"})]
        [LineNumberTable(new byte[] {10, 102, 98, 98, 98, 104, 103, 109, 105, 109, 105, 109, 137, 134, 101, 102})]
        public static TrailerLink fromJson(JsonReader @in)
        {
            // Unknown keys are skipped. A missing key leaves its value null, so the constructor
            // throws IllegalArgumentException instead of returning a partial link.
            @in.beginObject();
            string type = null;
            string sourceName = null;
            string url = null;
            while (@in.hasNext())
            {
                // A key that appears twice is read twice, and the later value replaces the earlier
                // one; for example two url entries leave the second url in the result.
                string key = @in.nextName();
                if (java.lang.String.instancehelper_equals(key, "type"))
                    type = @in.nextString();
                else if (java.lang.String.instancehelper_equals(key, "source_name"))
                    sourceName = @in.nextString();
                else if (java.lang.String.instancehelper_equals(key, "url"))
                    url = @in.nextString();
                else
                    @in.skipValue();
            }
            // Runs only after hasNext reports no more members, and consumes the closing brace
            // before the link is built.
            @in.endObject();
            // The null checks run here, after the whole object has been read.
            return new TrailerLink(type, sourceName, url);
        }

        public string getType()
        {
            return this.type;
        }

        public string getSourceName()
        {
            return this.sourceName;
        }

        public string getUrl()
        {
            return this.url;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [LineNumberTable(new byte[] {159, 160, 104, 99, 144, 99, 144, 99, 144, 103, 103, 103})]
        public TrailerLink(string type, string sourceName, string url)
        {
            // Every field is checked here, so the getters never return null.
            if (object.ReferenceEquals(null, (object)type))
                throw new IllegalArgumentException("type cannot be null");
            if (object.ReferenceEquals(null, (object)sourceName))
                throw new IllegalArgumentException("sourceName cannot be null");
            if (object.ReferenceEquals(null, (object)url))
                throw new IllegalArgumentException("url cannot be null");
            // Only null is rejected; an empty string passes the checks and is stored as given.
            this.type = type;
            this.sourceName = sourceName;
            this.url = url;
        }

        // Lets .NET code pass a TrailerLink wherever the Java Serializable type is expected.
        [HideFromJava]
        public static implicit operator Serializable(TrailerLink value)
        {
            return Serializable.Cast((object)value);
        }

        [SecurityCritical]
        [HideFromJava]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Serialization goes through the IKVM bridge, which reuses the Java Serializable field
            // layout.
            Serialization.writeObject((object)this, info);
        }

        // Used by .NET deserialization; the fields are filled from the serialized data by the
        // bridge instead of through the public constructor.
        [HideFromJava]
        protected TrailerLink(SerializationInfo info, StreamingContext context)
        {
            Serialization.readObject((object)this, info);
        }
    }
}
