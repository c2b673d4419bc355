/*
 * Uploads an ItemPlaybackPosition with an HTTP PUT, sending it as a JSON body and ignoring
 * whatever the server returns. The constructor asks for JSON, calls setShouldCache(false) and
 * keeps the position and listener. getBodyString serializes the position through writeJson into a
 * fresh string on each call, and getBodyContentType labels that body as application/json.
 * parseNetworkResponse never reads the reply and reports success with a null value, which
 * deliverResponse passes on to the listener.
 */
namespace com.quadazo.apptoolkit.shared.content
{
    [global::IKVM.Attributes.Signature("Lcom/quadazo/apptoolkit/shared/webapi/ApiRequest<Ljava/lang/Void;>;")]
    public sealed class ItemPlaybackPositionPutRequest : global::com.quadazo.apptoolkit.shared.webapi.ApiRequest
    {
        
        /// <summary>
        /// Typed for Void, so its onResponse only ever receives null in this class.
        /// </summary>
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        [global::IKVM.Attributes.Signature("Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Ljava/lang/Void;>;")]
        private global::com.quadazo.apptoolkit.shared.http.client.Response.Listener mListener;
        
        /// <summary>
        /// The value serialized by getBodyString; it is dereferenced there without a null check, so
        /// a position must be supplied.
        /// </summary>
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        private global::com.quadazo.apptoolkit.shared.content.ItemPlaybackPosition mPosition;
        
        [global::IKVM.Attributes.Signature("(Ljava/lang/String;Lcom/quadazo/apptoolkit/shared/content/ItemPlaybackPosition;Lcom/zenrolio" +
            "tek/apptoolkit/shared/http/client/Response$Listener<Ljava/lang/Void;>;Lcom/serote" +
            "k/apptoolkit/shared/http/client/Response$ErrorListener;)V")]
        [global::IKVM.Attributes.LineNumberTable(new byte[] {
            159, 162, 108, 112, 104, 103, 103
        })]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ItemPlaybackPositionPutRequest(string url, global::com.quadazo.apptoolkit.shared.content.ItemPlaybackPosition position, global::com.quadazo.apptoolkit.shared.http.client.Response.Listener listener, global::com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener errorListener)
            : base(global::com.quadazo.apptoolkit.shared.http.client.Request.Method.PUT, url, errorListener)
        {
            this.addHeader("Accept", "application/json");
            this.setShouldCache(false);
            // The body text is not built here but later, in getBodyString, from this stored value.
            this.mPosition = position;
            this.mListener = listener;
        }
        
        [global::IKVM.Attributes.LineNumberTable(new byte[] { 2, 110 })]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void deliverResponse(global::java.lang.Void response)
        {
            // Receives the null from parseNetworkResponse, so the listener only learns that the
            // PUT succeeded.
            this.mListener.onResponse(response);
        }
        
        public override string getBodyContentType()
        {
            // Matches the JSON produced by getBodyString.
            return "application/json";
        }
        
        [global::IKVM.Attributes.LineNumberTable(new byte[] {
            159, 177, 102, 103, 108, 102, 124, 98
        })]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string getBodyString()
        {
            try
            {
                // A new builder and writer per call, so repeated calls each yield the full JSON
                // text; a position of 30 and duration of 600 with a null timestamp and URL
                // produces an object with just those two keys.
                global::java.lang.StringBuilder stringBuilder = new global::java.lang.StringBuilder();
                global::com.quadazo.apptoolkit.shared.json.stream.DefaultJsonWriter writer = new global::com.quadazo.apptoolkit.shared.json.stream.DefaultJsonWriter(stringBuilder);
                this.mPosition.writeJson(writer);
                writer.close();
                return stringBuilder.toString();
            }
            catch (global::java.io.IOException ex)
            {
                global::java.io.IOException ex2 = global::IKVM.Runtime.ByteCodeHelper.MapException<global::java.io.IOException>(ex, global::IKVM.Runtime.ByteCodeHelper.MapFlags.NoRemapping);
                // An IOException from writing is rethrown unchecked as a RuntimeException wrapping
                // the cause, rather than returned as a response.
                throw new global::java.lang.RuntimeException(ex2);
            }
        }
        
        [global::IKVM.Attributes.Signature("(Lcom/quadazo/apptoolkit/shared/http/client/NetworkResponse;)Lcom/quadazo/apptoolkit/shar" +
            "ed/http/client/Response<Ljava/lang/Void;>;")]
        [global::IKVM.Attributes.LineNumberTable(47)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override global::com.quadazo.apptoolkit.shared.http.client.Response parseNetworkResponse(global::com.quadazo.apptoolkit.shared.http.client.NetworkResponse response)
        {
            // The response body is not read at all; any network response passed here becomes a
            // success with a null value.
            return global::com.quadazo.apptoolkit.shared.http.client.Response.success(null);
        }
        
        [global::IKVM.Attributes.LineNumberTable(15)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Public | global::IKVM.Attributes.Modifiers.Bridge | global::IKVM.Attributes.Modifiers.Synthetic)]
        public override void deliverResponse(object obj)
        {
            // Untyped entry point that casts to Void and forwards to the typed overload; null
            // casts through unchanged.
            this.deliverResponse((global::java.lang.Void)obj);
        }
    }
}
