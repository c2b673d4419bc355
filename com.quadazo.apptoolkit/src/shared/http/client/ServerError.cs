/*
 * Declares a serializable HttpClientError subtype that adds no fields; each of its constructors
 * passes its arguments straight to the base.
 */
using System;
using System.Runtime.CompilerServices;
using global::IKVM.Attributes;

namespace com.quadazo.apptoolkit.shared.http.client
{
    [Serializable]
    public class ServerError : HttpClientError
    {
        /// <summary>
        /// The response reaches the HttpClientError constructor unchanged.
        /// </summary>
        [LineNumberTable(new byte[] { 159, 165, 105 })]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ServerError(NetworkResponse networkResponse)
            : base(networkResponse)
        {
        }

        [LineNumberTable(new byte[] { 159, 169, 104 })]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ServerError()
        {
        }

        /// <summary>
        /// .NET serialization calls this to rebuild an instance, and the base restores all the
        /// state.
        /// </summary>
        [HideFromJava]
        protected ServerError(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
