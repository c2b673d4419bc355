/*
 * Defines a POST request that logs in with a stored auth token. It sends the token as the single
 * "auth_token" form parameter, asks for JSON, and turns off caching. The response body is parsed
 * into a CookieSessionLoginResult and handed to the given listener. I/O and JSON deserialization
 * failures become ParseError responses instead of exceptions. Failed HTTP responses use the JSON
 * error parsing inherited from ApiRequest.
 */
using com.quadazo.apptoolkit.shared.http.client;
using com.quadazo.apptoolkit.shared.json.exception;
using com.quadazo.apptoolkit.shared.json.stream;
using IKVM.Attributes;
using IKVM.Runtime;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace com.quadazo.apptoolkit.shared.webapi
{
    [Signature("Lcom/quadazo/apptoolkit/shared/webapi/ApiRequest<Lcom/quadazo/apptoolkit/shared/webapi/CookieSessionLoginResult;>;")]
    public sealed class CookieSessionAuthTokenLoginRequest : ApiRequest
    {
        [Modifiers(Modifiers.Private | Modifiers.Final), Signature("Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Lcom/quadazo/apptoolkit/shared/webapi/CookieSessionLoginResult;>;")]
        private Response.Listener mListener;

        [Modifiers(Modifiers.Private | Modifiers.Final), Signature("Ljava/util/HashMap<Ljava/lang/String;Ljava/lang/String;>;")]
        private java.util.HashMap mParams;

        /// <summary>
        /// The error listener goes to the base request, and the success listener is kept here for
        /// deliverResponse. Caching is off, so each login reaches the server.
        /// </summary>
        [LineNumberTable(new byte[] { 159, 164, 108, 112, 104, 107, 114, 103 }), Signature("(Ljava/lang/String;Ljava/lang/String;Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Lcom/quadazo/apptoolkit/shared/webapi/CookieSessionLoginResult;>;Lcom/quadazo/apptoolkit/shared/http/client/Response$ErrorListener;)V"), MethodImpl(MethodImplOptions.NoInlining)]
        public CookieSessionAuthTokenLoginRequest(String url, string authToken, Response.Listener listener, Response.ErrorListener errorListener)
            : base(Method.POST, url, errorListener)
        {
            {
                this.addHeader("Accept", "application/json");
                this.setShouldCache(false);
                this.mParams = new java.util.HashMap();
                this.mParams.put("auth_token", authToken);
                this.mListener = listener;
            }
        }

        [LineNumberTable(new byte[] { 159, 191, 110 }), MethodImpl(MethodImplOptions.NoInlining)]
        public void deliverResponse(CookieSessionLoginResult response)
        {
            this.mListener.onResponse(response);
        }

        /// <summary>
        /// Entry point for the HTTP client. It casts to the typed overload and throws if handed any
        /// other type.
        /// </summary>
        [LineNumberTable(17), MethodImpl(MethodImplOptions.NoInlining), EditorBrowsable(EditorBrowsableState.Never)]
        public override void deliverResponse(object obj)
        {
            this.deliverResponse((CookieSessionLoginResult)obj);
        }

        /// <summary>
        /// Returns the same map on every call, holding only the auth token given to the
        /// constructor.
        /// </summary>
        [Signature("()Ljava/util/Map<Ljava/lang/String;Ljava/lang/String;>;")]
        protected internal override java.util.Map getParams()
        {
            return this.mParams;
        }

        /// <summary>
        /// The whole body is read as one JSON document. An empty or malformed body ends in one of
        /// the two catch blocks, which return an error response instead of throwing.
        /// </summary>
        [LineNumberTable(new byte[] { 159, 180, 113, 127, 14, 98, 109, 98 }), Signature("(Lcom/quadazo/apptoolkit/shared/http/client/NetworkResponse;)Lcom/quadazo/apptoolkit/shared/http/client/Response<Lcom/quadazo/apptoolkit/shared/webapi/CookieSessionLoginResult;>;"), MethodImpl(MethodImplOptions.NoInlining)]
        public override Response parseNetworkResponse(com.quadazo.apptoolkit.shared.http.client.NetworkResponse response)
        {
            try
            {
                NonBufferedJsonReader nonBufferedJsonReader;
                CookieSessionLoginResult cookieSessionLoginResult;
                NonBufferedJsonReader.initEscapes();
                nonBufferedJsonReader = new NonBufferedJsonReader(response.getBodyString());
                cookieSessionLoginResult = CookieSessionLoginResult.fromJson(nonBufferedJsonReader);
                return Response.success(cookieSessionLoginResult);
            }
            catch (java.io.IOException ex)
            {
                java.io.IOException ex2;
                ex2 = ByteCodeHelper.MapException<java.io.IOException>(ex, ByteCodeHelper.MapFlags.NoRemapping);
                return Response.error(new ParseError(ex2));
            }
            catch (JsonDeserializationException ex3)
            {
                JsonDeserializationException ex4;
                ex4 = ByteCodeHelper.MapException<JsonDeserializationException>(ex3, ByteCodeHelper.MapFlags.NoRemapping);
                return Response.error(new ParseError(ex4));
            }
        }
    }

}
