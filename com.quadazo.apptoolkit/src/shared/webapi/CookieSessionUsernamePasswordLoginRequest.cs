/*
 * POSTs a username and password as form parameters and turns the JSON reply into a
 * CookieSessionLoginResult for the caller. The base request gets only the error listener, while
 * this class keeps the success listener. parseNetworkResponse builds the result from the body, and
 * the base then hands it to deliverResponse. The untyped deliverResponse overload casts the value
 * and forwards it to the typed one, which calls the stored listener.
 */
using System;
namespace com.quadazo.apptoolkit.shared.webapi
{
	[global::IKVM.Attributes.Signature("Lcom/quadazo/apptoolkit/shared/webapi/ApiRequest<Lcom/quadazo/apptoolkit/shared/webapi/CookieSessionLoginResult;>;")]
	public sealed class CookieSessionUsernamePasswordLoginRequest : global::com.quadazo.apptoolkit.shared.webapi.ApiRequest
	{
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
		[global::IKVM.Attributes.Signature("Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Lcom/quadazo/apptoolkit/shared/webapi/CookieSessionLoginResult;>;")]
		private global::com.quadazo.apptoolkit.shared.http.client.Response.Listener mListener;
		
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
		[global::IKVM.Attributes.Signature("Ljava/util/HashMap<Ljava/lang/String;Ljava/lang/String;>;")]
		private global::java.util.HashMap mParams;
		
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Signature("(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Lcom/quadazo/apptoolkit/shared/webapi/CookieSessionLoginResult;>;Lcom/quadazo/apptoolkit/shared/http/client/Response$ErrorListener;)V")]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 159, 164, 108, 112, 104, 107, 114, 114, 104 })]
		public CookieSessionUsernamePasswordLoginRequest(string url, string username, string password, global::com.quadazo.apptoolkit.shared.http.client.Response.Listener listener, global::com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener errorListener) : base(Method.POST, url, errorListener)
		{
			// Asks the server for JSON, because parseNetworkResponse reads the body only as JSON.
			addHeader("Accept", "application/json");
			setShouldCache(false);
			this.mParams = new global::java.util.HashMap();
			this.mParams.put("username", username);
			this.mParams.put("password", password);
			this.mListener = listener;
		}
		
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 0, 110 })]
		public void deliverResponse(global::com.quadazo.apptoolkit.shared.webapi.CookieSessionLoginResult response)
		{
			// Receives the value that parseNetworkResponse wrapped in Response.success, which is
			// never null on that path.
			this.mListener.onResponse(response);
		}
		
		[global::IKVM.Attributes.Signature("()Ljava/util/Map<Ljava/lang/String;Ljava/lang/String;>;")]
		protected internal override global::java.util.Map getParams()
		{
			return this.mParams;
		}
		
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Signature("(Lcom/quadazo/apptoolkit/shared/http/client/NetworkResponse;)Lcom/quadazo/apptoolkit/shared/http/client/Response<Lcom/quadazo/apptoolkit/shared/webapi/CookieSessionLoginResult;>;")]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 159, 181, 113, 127, 14, 98, 109, 98 })]
		public override global::com.quadazo.apptoolkit.shared.http.client.Response parseNetworkResponse(global::com.quadazo.apptoolkit.shared.http.client.NetworkResponse response)
		{
			global::com.quadazo.apptoolkit.shared.http.client.Response result;
			try
			{
				// This static setup call on NonBufferedJsonReader runs on every parse, before the
				// reader is constructed.
				com.quadazo.apptoolkit.shared.json.stream.NonBufferedJsonReader.initEscapes();
				// The whole body is read as one string and parsed from there.
				global::com.quadazo.apptoolkit.shared.json.stream.NonBufferedJsonReader nonBufferedJsonReader = new global::com.quadazo.apptoolkit.shared.json.stream.NonBufferedJsonReader(response.getBodyString());
				// A reply whose JSON carries an "error" field still arrives as a success, so
				// listeners must check getError and getAuthToken themselves.
				result = global::com.quadazo.apptoolkit.shared.http.client.Response.success(global::com.quadazo.apptoolkit.shared.webapi.CookieSessionLoginResult.fromJson(nonBufferedJsonReader));
			}
			catch (global::java.io.IOException ex)
			{
				// I/O failures while reading become a ParseError response instead of escaping to
				// the caller.
				result = global::com.quadazo.apptoolkit.shared.http.client.Response.error(new global::com.quadazo.apptoolkit.shared.http.client.ParseError(ex));
			}
			catch (global::com.quadazo.apptoolkit.shared.json.exception.JsonDeserializationException ex2)
			{
				// Deserialization failures are wrapped the same way. Exceptions of any other type
				// are not caught here.
				result = global::com.quadazo.apptoolkit.shared.http.client.Response.error(new global::com.quadazo.apptoolkit.shared.http.client.ParseError(ex2));
			}
			return result;
		}
		
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Public | global::IKVM.Attributes.Modifiers.Bridge | global::IKVM.Attributes.Modifiers.Synthetic)]
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		[global::IKVM.Attributes.LineNumberTable((ushort) 17)]
		public override void deliverResponse(object obj)
		{
			// Any object that is not a CookieSessionLoginResult (or null) makes this cast throw an
			// InvalidCastException.
			this.deliverResponse((global::com.quadazo.apptoolkit.shared.webapi.CookieSessionLoginResult) obj);
		}
	}
}
