/*
 * Declares a serializable JsonMappingException subtype with the same five constructors as
 * JsonDeserializationException. It holds nothing of its own, so the message and cause live
 * entirely in the base exception.
 */
using System;
using System.Runtime.CompilerServices;
using global::IKVM.Attributes;

namespace com.quadazo.apptoolkit.shared.json.exception
{
    [Serializable]
    public class JsonSerializationException : JsonMappingException
    {
        [LineNumberTable(new byte[] { 159, 169, 104 })]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonSerializationException()
        {
        }

        [LineNumberTable(new byte[] { 159, 173, 105 })]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonSerializationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The cause is passed on unwrapped, so it stays reachable through the base exception's
        /// inner exception.
        /// </summary>
        [LineNumberTable(new byte[] { 159, 177, 106 })]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonSerializationException(string message, Exception cause)
            : base(message, cause)
        {
        }

        [LineNumberTable(new byte[] { 159, 181, 105 })]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonSerializationException(Exception cause)
            : base(cause)
        {
        }

        /// <summary>
        /// Deserializing a stored instance goes through this constructor, and the base rebuilds its
        /// fields.
        /// </summary>
        [HideFromJava]
        protected JsonSerializationException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
