/*
 * Builds a POST request that asks the remote presets service to delete one preset, identified by
 * its URL sent as the single parameter "url". The constructor fixes the method, target, Accept
 * header, caching flag and parameter map, and the base request later reads the parameters through
 * getParams. When a reply arrives, parseNetworkResponse discards the body and yields a null
 * result, which deliverResponse hands to the caller's success listener, so a successful delete
 * carries no data.
 */
namespace com.quadazo.apptoolkit.shared.content {
    using System;
    
    
    [IKVM.Attributes.Signature("Lcom/quadazo/apptoolkit/shared/webapi/ApiRequest<Ljava/lang/Void;>;")]
    public sealed class PresetDeleteRequest : com.quadazo.apptoolkit.shared.webapi.ApiRequest {
        
        /// <summary>
        /// Success callback supplied by the caller; it only ever receives null, because
        /// parseNetworkResponse produces no payload.
        /// </summary>
        [IKVM.Attributes.Modifiers(IKVM.Attributes.Modifiers.Private | IKVM.Attributes.Modifiers.Final)]
        [IKVM.Attributes.Signature("Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Ljava/lang/Void;>;")]
        private com.quadazo.apptoolkit.shared.http.client.Response.Listener mListener;
        
        /// <summary>
        /// Holds one entry, key "url" mapped to the preset's URL, and getParams returns it as-is.
        /// </summary>
        [IKVM.Attributes.Modifiers(IKVM.Attributes.Modifiers.Private | IKVM.Attributes.Modifiers.Final)]
        [IKVM.Attributes.Signature("Ljava/util/HashMap<Ljava/lang/String;Ljava/lang/String;>;")]
        private java.util.HashMap mParams;
        
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [IKVM.Attributes.Signature("(Ljava/lang/String;Ljava/lang/String;Lcom/quadazo/apptoolkit/shared/http/client/Respons" +
            "e$Listener<Ljava/lang/Void;>;Lcom/quadazo/apptoolkit/shared/http/client/Response$ErrorListe" +
            "ner;)V")]
        [IKVM.Attributes.LineNumberTable(new byte[] {
                159, 161, 108, 112, 104, 107, 114, 103})]
        public PresetDeleteRequest(string url, string presetUrl, com.quadazo.apptoolkit.shared.http.client.Response.Listener listener, 
                com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener errorListener) : 
                base(Method.POST, url, errorListener) {
            this.addHeader("Accept", "application/json");
            this.setShouldCache(false);
            this.mParams = new java.util.HashMap();
            // presetUrl is not checked; java.util.HashMap accepts a null value, so a null URL is
            // stored and sent as given.
            this.mParams.put("url", presetUrl);
            this.mListener = listener;
        }
        
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [IKVM.Attributes.LineNumberTable(new byte[] {
                159, 181, 110})]
        public void deliverResponse(java.lang.Void response) {
            // Forwards the null result to the caller's listener; the constructor does not check
            // mListener, so a null listener throws here.
            this.mListener.onResponse(response);
        }
        
        [IKVM.Attributes.Signature("()Ljava/util/Map<Ljava/lang/String;Ljava/lang/String;>;")]
        protected internal override java.util.Map getParams() {
            return this.mParams;
        }
        
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [IKVM.Attributes.Signature("(Lcom/quadazo/apptoolkit/shared/http/client/NetworkResponse;)Lcom/quadazo/apptoolkit/sh" +
            "ared/http/client/Response<Ljava/lang/Void;>;")]
        [IKVM.Attributes.LineNumberTable(34)]
        public override com.quadazo.apptoolkit.shared.http.client.Response parseNetworkResponse(com.quadazo.apptoolkit.shared.http.client.NetworkResponse response) {
            // Ignores the status and body of the reply and reports success with a null value, so
            // any response that reaches parsing counts as a completed delete.
            return com.quadazo.apptoolkit.shared.http.client.Response.success(null);
        }
        
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [IKVM.Attributes.Modifiers(IKVM.Attributes.Modifiers.Public | IKVM.Attributes.Modifiers.Bridge | IKVM.Attributes.Modifiers.Synthetic)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [IKVM.Attributes.LineNumberTable(14)]
        public override void deliverResponse(object obj) {
            // Object-typed overload the base class calls; the cast to Void succeeds for the null
            // result and passes it on to the typed overload above.
            this.deliverResponse(((java.lang.Void)obj));
        }
    }
}
