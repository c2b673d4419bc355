/*
 * Builds a POST web API request that sends a user key name as the "user_key" parameter and parses
 * the JSON reply into a StreamAuthorization. parseNetworkResponse reads the body with a streaming
 * JSON reader and StreamAuthorization.fromJson. It turns I/O and JSON deserialization failures
 * into an error response that carries a ParseError, instead of throwing. A successful result
 * reaches the listener through deliverResponse.
 */
#pragma warning disable 1591

namespace com.quadazo.apptoolkit.shared.drm
{
	using global::System;
	
	[global::IKVM.Attributes.Signature("Lcom/quadazo/apptoolkit/shared/webapi/ApiRequest<Lcom/quadazo/apptoolkit/shared/drm/StreamAuthorization;>;")]
	public sealed partial class StreamAuthorizationRequest : com.quadazo.apptoolkit.shared.webapi.ApiRequest
	{
		/// <summary>
		/// Set once in the constructor and called in deliverResponse without a null check.
		/// </summary>
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
		[global::IKVM.Attributes.Signature("Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Lcom/quadazo/apptoolkit/shared/drm/StreamAuthorization;>;")]
		private global::com.quadazo.apptoolkit.shared.http.client.Response.Listener mListener;
		
		/// <summary>
		/// Holds the single "user_key" entry; getParams returns this map itself, not a copy.
		/// </summary>
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
		[global::IKVM.Attributes.Signature("Ljava/util/HashMap<Ljava/lang/String;Ljava/lang/String;>;")]
		private global::java.util.HashMap mParams;

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Signature("(Ljava/lang/String;Ljava/lang/String;Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Lcom/quadazo/apptoolkit/shared/drm/StreamAuthorization;>;Lcom/quadazo/apptoolkit/shared/http/client/Response$ErrorListener;)V")]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 159, 165, 108, 112, 104, 107, 114, 103 })]
		public StreamAuthorizationRequest(string url, string userKeyName, global::com.quadazo.apptoolkit.shared.http.client.Response.Listener listener, global::com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener errorListener)
			: base(global::com.quadazo.apptoolkit.shared.http.client.Request.Method.POST, url, errorListener)
		{
			// Asks for JSON, and turning caching off keeps a stored reply from being reused for a
			// later authorization.
			this.addHeader("Accept", "application/json");
			this.setShouldCache(false);
			this.mParams = new global::java.util.HashMap();
			// A null userKeyName is stored as the value as it is, since HashMap accepts null
			// values.
			this.mParams.put("user_key", userKeyName);
			this.mListener = listener;
		}

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 0, 110 })]
		public void deliverResponse(global::com.quadazo.apptoolkit.shared.drm.StreamAuthorization response)
		{
			this.mListener.onResponse(response);
		}
		
		[global::IKVM.Attributes.Signature("()Ljava/util/Map<Ljava/lang/String;Ljava/lang/String;>;")]
		protected internal override global::java.util.Map getParams()
		{
			return this.mParams;
		}
		
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Signature("(Lcom/quadazo/apptoolkit/shared/http/client/NetworkResponse;)Lcom/quadazo/apptoolkit/shared/http/client/Response<Lcom/quadazo/apptoolkit/shared/drm/StreamAuthorization;>;")]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 159, 181, 113, 127, 14, 98, 109, 98 })]
		public override global::com.quadazo.apptoolkit.shared.http.client.Response parseNetworkResponse(global::com.quadazo.apptoolkit.shared.http.client.NetworkResponse response)
		{
			// Assigned on each of the three paths below, so the method always returns either a
			// success or a ParseError response.
			global::com.quadazo.apptoolkit.shared.http.client.Response result;
			try
			{
				// The reader works directly over the whole body string.
				global::com.quadazo.apptoolkit.shared.json.stream.JsonReader jsonReader = new global::com.quadazo.apptoolkit.shared.json.stream.NonBufferedJsonReader(response.getBodyString());
				global::com.quadazo.apptoolkit.shared.drm.StreamAuthorization streamAuthorization = global::com.quadazo.apptoolkit.shared.drm.StreamAuthorization.fromJson(jsonReader);
				// fromJson throws IllegalArgumentException when a URL is missing, and that is
				// neither of the caught types, so it leaves this method as an exception.
				result = global::com.quadazo.apptoolkit.shared.http.client.Response.success(streamAuthorization);
			}
			catch (global::java.io.IOException ex)
			{
				// Read failures become a ParseError response, which the base request reports as an
				// error rather than a success.
				result = global::com.quadazo.apptoolkit.shared.http.client.Response.error(new global::com.quadazo.apptoolkit.shared.http.client.ParseError(ex));
			}
			catch (global::com.quadazo.apptoolkit.shared.json.exception.JsonDeserializationException ex2)
			{
				// Deserialization failures are reported in the same way, as a ParseError that
				// wraps the original exception.
				result = global::com.quadazo.apptoolkit.shared.http.client.Response.error(new global::com.quadazo.apptoolkit.shared.http.client.ParseError(ex2));
			}
			return result;
		}

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Public | global::IKVM.Attributes.Modifiers.Synthetic | global::IKVM.Attributes.Modifiers.Bridge)]
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		[global::IKVM.Attributes.LineNumberTable((ushort)18)]
		public override void deliverResponse(object obj)
		{
			// Untyped overload the base class calls; a non-null object that is not a
			// StreamAuthorization makes the cast throw.
			this.deliverResponse((global::com.quadazo.apptoolkit.shared.drm.StreamAuthorization)obj);
		}
	}
}
