/*
 * Fetches one ItemPlaybackPosition with an HTTP GET and hands the parsed value to the caller's
 * listener. The constructor asks for JSON, calls setShouldCache(false) and stores the listener;
 * parseNetworkResponse then reads the whole body as a string and runs
 * ItemPlaybackPosition.fromJson over it. I/O and deserialization failures are not thrown but
 * returned as an error response wrapping a ParseError. The object-typed deliverResponse casts its
 * argument and forwards it to the typed overload, which calls the listener.
 */
namespace com.quadazo.apptoolkit.shared.content
{
    [global::IKVM.Attributes.Signature("Lcom/quadazo/apptoolkit/shared/webapi/ApiRequest<Lcom/quadazo/apptoolkit/shared/content/" +
        "ItemPlaybackPosition;>;")]
    public sealed class ItemPlaybackPositionGetRequest : global::com.quadazo.apptoolkit.shared.webapi.ApiRequest
    {
        
        /// <summary>
        /// Receives the parsed position in deliverResponse; it is called there without a null
        /// check, so a listener must be supplied.
        /// </summary>
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        [global::IKVM.Attributes.Signature("Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Lcom/quadazo/apptoolkit/sha" +
            "red/content/ItemPlaybackPosition;>;")]
        private global::com.quadazo.apptoolkit.shared.http.client.Response.Listener mListener;
        
        [global::IKVM.Attributes.Signature("(Ljava/lang/String;Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Lcom/ser" +
            "otek/apptoolkit/shared/content/ItemPlaybackPosition;>;Lcom/quadazo/apptoolkit/sha" +
            "red/http/client/Response$ErrorListener;)V")]
        [global::IKVM.Attributes.LineNumberTable(new byte[] {
            159, 162, 107, 112, 104, 103
        })]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ItemPlaybackPositionGetRequest(string url, global::com.quadazo.apptoolkit.shared.http.client.Response.Listener listener, global::com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener errorListener)
            : base(global::com.quadazo.apptoolkit.shared.http.client.Request.Method.GET, url, errorListener)
        {
            // Declares that the reply should be JSON, matching the reader used in
            // parseNetworkResponse.
            this.addHeader("Accept", "application/json");
            this.setShouldCache(false);
            this.mListener = listener;
        }
        
        [global::IKVM.Attributes.LineNumberTable(new byte[] { 159, 182, 110 })]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void deliverResponse(global::com.quadazo.apptoolkit.shared.content.ItemPlaybackPosition response)
        {
            // Forwards the position unchanged to the listener given at construction.
            this.mListener.onResponse(response);
        }
        
        [global::IKVM.Attributes.LineNumberTable(new byte[] {
            159, 171, 113, 127, 14, 98, 109, 98
        })]
        [global::IKVM.Attributes.Signature("(Lcom/quadazo/apptoolkit/shared/http/client/NetworkResponse;)Lcom/quadazo/apptoolkit/shar" +
            "ed/http/client/Response<Lcom/quadazo/apptoolkit/shared/content/ItemPlaybackPosit" +
            "ion;>;")]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override global::com.quadazo.apptoolkit.shared.http.client.Response parseNetworkResponse(global::com.quadazo.apptoolkit.shared.http.client.NetworkResponse response)
        {
            try
            {
                // The entire body string is handed to a NonBufferedJsonReader; the body must be a
                // single JSON object, because fromJson starts with beginObject.
                global::com.quadazo.apptoolkit.shared.json.stream.NonBufferedJsonReader @in = new global::com.quadazo.apptoolkit.shared.json.stream.NonBufferedJsonReader(response.getBodyString());
                // Missing keys follow fromJson's defaults: a body holding only a position of 30
                // yields position 30, duration -1 and a null timestamp and URL.
                return global::com.quadazo.apptoolkit.shared.http.client.Response.success(global::com.quadazo.apptoolkit.shared.content.ItemPlaybackPosition.fromJson(@in));
            }
            catch (global::java.io.IOException ex)
            {
                global::java.io.IOException ex2 = global::IKVM.Runtime.ByteCodeHelper.MapException<global::java.io.IOException>(ex, global::IKVM.Runtime.ByteCodeHelper.MapFlags.NoRemapping);
                // Read failures become an error response carrying a ParseError with the cause, so
                // callers see them through the error path rather than as an exception.
                return global::com.quadazo.apptoolkit.shared.http.client.Response.error(new global::com.quadazo.apptoolkit.shared.http.client.ParseError(ex2));
            }
            catch (global::com.quadazo.apptoolkit.shared.json.exception.JsonDeserializationException ex3)
            {
                global::com.quadazo.apptoolkit.shared.json.exception.JsonDeserializationException ex4 = global::IKVM.Runtime.ByteCodeHelper.MapException<global::com.quadazo.apptoolkit.shared.json.exception.JsonDeserializationException>(ex3, global::IKVM.Runtime.ByteCodeHelper.MapFlags.NoRemapping);
                // Deserialization failures are wrapped the same way, so both kinds of bad body
                // reach the caller as one ParseError type.
                return global::com.quadazo.apptoolkit.shared.http.client.Response.error(new global::com.quadazo.apptoolkit.shared.http.client.ParseError(ex4));
            }
        }
        
        [global::IKVM.Attributes.LineNumberTable(16)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Public | global::IKVM.Attributes.Modifiers.Bridge | global::IKVM.Attributes.Modifiers.Synthetic)]
        public override void deliverResponse(object obj)
        {
            // Untyped entry point: the argument is cast to ItemPlaybackPosition, so passing any
            // other type fails with a cast exception before the listener runs.
            this.deliverResponse((global::com.quadazo.apptoolkit.shared.content.ItemPlaybackPosition)obj);
        }
    }
}
