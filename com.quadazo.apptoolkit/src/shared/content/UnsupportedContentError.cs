/*
 * A sealed HttpClientError subtype for unsupported content that adds no state and passes
 * everything to its base class.
 */
using com.quadazo.apptoolkit.shared.http.client;
using System;
using System.Runtime.Serialization;
namespace com.quadazo.apptoolkit.shared.content {
    [Serializable()]
    public sealed class UnsupportedContentError : com.quadazo.apptoolkit.shared.http.client.HttpClientError {
        #region Constructors
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [IKVM.Attributes.LineNumberTableAttribute(new byte[] {159, 150, 105})]
        public UnsupportedContentError(com.quadazo.apptoolkit.shared.http.client.NetworkResponse response) 
            : base(response) {
        }
        
        /// <summary>
        /// Used with [Serializable] so deserialization can rebuild the error from the stored info
        /// through the base.
        /// </summary>
        [IKVM.Attributes.HideFromJavaAttribute()]
        protected UnsupportedContentError(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : 
                base(info, context) {
        }
        #endregion
    }
}
