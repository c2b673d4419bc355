/*
 * Builds a POST sign-in request and turns its JSON reply into a LoginResult. The constructor fills
 * a parameter map and keeps the success listener, while the error listener goes to the base
 * constructor. getParams exposes that map. parseNetworkResponse reads the body with
 * NonBufferedJsonReader and returns either a success that wraps LoginResult.fromJson or an error
 * that wraps a ParseError. The untyped deliverResponse casts its argument and forwards it to the
 * typed overload, which calls the stored listener.
 */
using System;
namespace com.quadazo.apptoolkit.shared.webapi
{
	/// <summary>
	/// Password-grant sign-in that expects an access token in a JSON reply.
	/// </summary>
	[global::IKVM.Attributes.Signature("Lcom/quadazo/apptoolkit/shared/webapi/ApiRequest<Lcom/quadazo/apptoolkit/shared/webapi/LoginResult;>;")]
	public sealed class LoginRequest : global::com.quadazo.apptoolkit.shared.webapi.ApiRequest
	{
		/// <summary>
		/// Only the success path is stored here; the error listener is passed straight to the base
		/// constructor and is not kept in this class.
		/// </summary>
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
		[global::IKVM.Attributes.Signature("Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Lcom/quadazo/apptoolkit/shared/webapi/LoginResult;>;")]
		private global::com.quadazo.apptoolkit.shared.http.client.Response.Listener mListener;
		
		/// <summary>
		/// Keys are the form parameter names and values are the constructor's strings as given; the
		/// map is filled once in the constructor and not changed by any shown method.
		/// </summary>
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
		[global::IKVM.Attributes.Signature("Ljava/util/HashMap<Ljava/lang/String;Ljava/lang/String;>;")]
		private global::java.util.HashMap mParams;
		
		/// <summary>
		/// Hands the parsed result to the listener given to the constructor.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 5, 110 })]
		public void deliverResponse(global::com.quadazo.apptoolkit.shared.webapi.LoginResult response)
		{
			this.mListener.onResponse(response);
		}
		
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Signature("(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Lcom/quadazo/apptoolkit/shared/webapi/LoginResult;>;Lcom/quadazo/apptoolkit/shared/http/client/Response$ErrorListener;)V")]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 159, 164, 108, 112, 104, 107, 118, 114, 99, 146, 115, 115, 104 })]
		public LoginRequest(string url, string clientId, string deviceId, string username, string password, global::com.quadazo.apptoolkit.shared.http.client.Response.Listener listener, global::com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener errorListener) : base(Method.POST, url, errorListener)
		{
			// Asks for JSON because parseNetworkResponse can read nothing else.
			addHeader("Accept", "application/json");
			// Caching is off so that a stored reply holding an older token is never handed back
			// for a new sign-in.
			setShouldCache(false);
			// The grant type is fixed to "password", so only username and password credentials are
			// sent through this request.
			this.mParams = new global::java.util.HashMap();
			this.mParams.put("grant_type", "password");
			// clientId, username and password are stored even when null; deviceId is the only
			// value checked before it is added.
			this.mParams.put("client_id", clientId);
			// The device id parameter is left out entirely when null rather than sent empty.
			if (deviceId != null)
			{
				// With deviceId "dev42" the map holds five entries, and with null it holds four,
				// the device key being absent.
				this.mParams.put("quadazo_device_id", deviceId);
			}
			this.mParams.put("username", username);
			this.mParams.put("password", password);
			this.mListener = listener;
		}
		
		[global::IKVM.Attributes.Signature("()Ljava/util/Map<Ljava/lang/String;Ljava/lang/String;>;")]
		protected internal override global::java.util.Map getParams()
		{
			// The field itself is returned rather than a copy, so anything that changes this map
			// changes what the request carries.
			return this.mParams;
		}
		
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Signature("(Lcom/quadazo/apptoolkit/shared/http/client/NetworkResponse;)Lcom/quadazo/apptoolkit/shared/http/client/Response<Lcom/quadazo/apptoolkit/shared/webapi/LoginResult;>;")]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 159, 186, 113, 127, 14, 98, 109, 98 })]
		public override global::com.quadazo.apptoolkit.shared.http.client.Response parseNetworkResponse(global::com.quadazo.apptoolkit.shared.http.client.NetworkResponse response)
		{
			global::com.quadazo.apptoolkit.shared.http.client.Response result;
			try
			{
				// Called before each reader is built; parsing depends on this setup step running
				// first.
				com.quadazo.apptoolkit.shared.json.stream.NonBufferedJsonReader.initEscapes();
				// The whole body is taken as one string and read from the start, so the reply must
				// begin with the JSON object that fromJson expects.
				global::com.quadazo.apptoolkit.shared.json.stream.NonBufferedJsonReader nonBufferedJsonReader = new global::com.quadazo.apptoolkit.shared.json.stream.NonBufferedJsonReader(response.getBodyString());
				// fromJson throws when access_token is missing, so a success here always carries a
				// token.
				result = global::com.quadazo.apptoolkit.shared.http.client.Response.success(global::com.quadazo.apptoolkit.shared.webapi.LoginResult.fromJson(nonBufferedJsonReader));
			}
			catch (global::java.io.IOException ex)
			{
				// Both catch branches wrap their cause in a ParseError, so the error side sees the
				// same kind of error whichever parse step failed.
				result = global::com.quadazo.apptoolkit.shared.http.client.Response.error(new global::com.quadazo.apptoolkit.shared.http.client.ParseError(ex));
			}
			catch (global::com.quadazo.apptoolkit.shared.json.exception.JsonDeserializationException ex2)
			{
				result = global::com.quadazo.apptoolkit.shared.http.client.Response.error(new global::com.quadazo.apptoolkit.shared.http.client.ParseError(ex2));
			}
			return result;
		}
		
		/// <summary>
		/// This untyped entry point casts and forwards, so a value that is not a LoginResult throws
		/// a cast exception before the listener is reached.
		/// </summary>
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Public | global::IKVM.Attributes.Modifiers.Bridge | global::IKVM.Attributes.Modifiers.Synthetic)]
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		[global::IKVM.Attributes.LineNumberTable((ushort) 17)]
		public override void deliverResponse(object obj)
		{
			this.deliverResponse((global::com.quadazo.apptoolkit.shared.webapi.LoginResult) obj);
		}
	}
}
