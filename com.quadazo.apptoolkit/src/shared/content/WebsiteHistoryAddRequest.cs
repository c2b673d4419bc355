/*
 * Builds a POST request that sends a site title and URL as form parameters to a fixed history-add
 * endpoint. The constructor sets a JSON Accept header and turns caching off. The request machinery
 * reads the body through getParams and calls parseNetworkResponse, then deliverResponse passes the
 * outcome to the listener. The response body is never read, so success carries no data.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using IKVM.Attributes;
using IKVM.Runtime;
using java.lang;
using java.util;
using com.quadazo.apptoolkit.shared.http.client;
using com.quadazo.apptoolkit.shared.webapi;
namespace com.quadazo.apptoolkit.shared.content
{
    [Signature("Lcom/quadazo/apptoolkit/shared/webapi/ApiRequest<Ljava/lang/Void;>;")]
    public sealed class WebsiteHistoryAddRequest : ApiRequest
    {
        [Modifiers(Modifiers.Private | Modifiers.Final)]
        [Signature("Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Ljava/lang/Void;>;")]
        private Response.Listener mListener;
        [Modifiers(Modifiers.Private | Modifiers.Final)]
        [Signature("Ljava/util/HashMap<Ljava/lang/String;Ljava/lang/String;>;")]
        private HashMap mParams;
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Signature("(Ljava/lang/String;Ljava/lang/String;Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Ljava/lang/Void;>;Lcom/quadazo/apptoolkit/shared/http/client/Response$ErrorListener;)V")]
        [LineNumberTable(new byte[] {159, 161, 112, 112, 104, 107, 114, 114, 103})]
        public WebsiteHistoryAddRequest(string siteTitle, string siteUrl, Response.Listener listener, Response.ErrorListener errorListener)
          : base(Request.Method.POST, "https://secure.service.example/history/add", errorListener)
        {
            this.addHeader("Accept", "application/json");
            this.setShouldCache(false);
            this.mParams = new HashMap();
            // The keys title and url are the parameter names sent; null values are stored as
            // given.
            this.mParams.put("title", siteTitle);
            this.mParams.put("url", siteUrl);
            this.mListener = listener;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [LineNumberTable(new byte[] {159, 182, 110})]
        public void deliverResponse(java.lang.Void response)
        {
            // Receives the null result from parseNetworkResponse, so the listener learns only that
            // the call succeeded.
            this.mListener.onResponse(response);
        }

        [Signature("()Ljava/util/Map<Ljava/lang/String;Ljava/lang/String;>;")]
        protected internal override Map getParams()
        {
            // Returns the field itself and not a copy, so changes made through the returned map
            // alter the request's parameters.
            return this.mParams;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [LineNumberTable(35)]
        [Signature("(Lcom/quadazo/apptoolkit/shared/http/client/NetworkResponse;)Lcom/quadazo/apptoolkit/shared/http/client/Response<Ljava/lang/Void;>;")]
        public override Response parseNetworkResponse(NetworkResponse response)
        {
            // Any network response that reaches here is treated as success with a null result; the
            // body and status are not inspected.
            return Response.success(null);
        }

        [Modifiers(Modifiers.Public | Modifiers.Synthetic | Modifiers.Bridge)]
        [MethodImpl(MethodImplOptions.NoInlining)]
        [LineNumberTable(14)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void deliverResponse(object obj)
        {
            // Untyped entry point that casts and forwards to the Void overload.
            this.deliverResponse((java.lang.Void)obj);
        }
    }
}
