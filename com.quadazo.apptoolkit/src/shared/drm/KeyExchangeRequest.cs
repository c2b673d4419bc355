/*
 * Builds a POST web API request that sends a device key name as the "device_key" parameter and
 * turns the reply into a key exchange result. The constructor fixes the method, the Accept header,
 * the disabled caching and the parameter map, and getParams returns that map to the base request.
 * When a reply arrives, parseNetworkResponse passes the raw body string to the store given at
 * construction and wraps whatever the store returns as a success. deliverResponse then forwards
 * that object to the listener. No exception from the store is caught here, so a failure while
 * storing leaves parseNetworkResponse as an exception.
 */
#pragma warning disable 1591

namespace com.quadazo.apptoolkit.shared.drm
{
	using global::System;
	
	[global::IKVM.Attributes.Signature("Lcom/quadazo/apptoolkit/shared/webapi/ApiRequest<Lcom/quadazo/apptoolkit/shared/drm/KeyExchange;>;")]
	public sealed partial class KeyExchangeRequest : com.quadazo.apptoolkit.shared.webapi.ApiRequest
	{
		
		/// <summary>
		/// Receives the parsed result in deliverResponse; set once in the constructor and used
		/// there without a null check.
		/// </summary>
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
		[global::IKVM.Attributes.Signature("Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Lcom/quadazo/apptoolkit/shared/drm/KeyExchange;>;")]
		private global::com.quadazo.apptoolkit.shared.http.client.Response.Listener mListener;
		
		/// <summary>
		/// Holds the single "device_key" entry; getParams returns this map itself, not a copy, so a
		/// caller that changes it changes this request's parameters.
		/// </summary>
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
		[global::IKVM.Attributes.Signature("Ljava/util/HashMap<Ljava/lang/String;Ljava/lang/String;>;")]
		private global::java.util.HashMap mParams;
		
		/// <summary>
		/// Receives the raw response body in parseNetworkResponse, and its return value becomes the
		/// delivered result.
		/// </summary>
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
		private global::com.quadazo.apptoolkit.shared.drm.KeyExchangeStore mStore;

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Signature("(Ljava/lang/String;Lcom/quadazo/apptoolkit/shared/drm/KeyExchangeStore;Ljava/lang/String;Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Lcom/quadazo/apptoolkit/shared/drm/KeyExchange;>;Lcom/quadazo/apptoolkit/shared/http/client/Response$ErrorListener;)V")]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 159, 162, 108, 112, 104, 103, 107, 114, 104 })]
		public KeyExchangeRequest(string url, global::com.quadazo.apptoolkit.shared.drm.KeyExchangeStore store, string deviceKeyName, global::com.quadazo.apptoolkit.shared.http.client.Response.Listener listener, global::com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener errorListener)
			: base(global::com.quadazo.apptoolkit.shared.http.client.Request.Method.POST, url, errorListener)
		{
			// Asks the server for this XML media type, and turning caching off keeps a stored
			// reply from being reused for a later key exchange.
			this.addHeader("Accept", "application/x-pdtbkxo+xml");
			this.setShouldCache(false);
			this.mStore = store;
			this.mParams = new global::java.util.HashMap();
			// A null deviceKeyName is stored as the value as it is, since HashMap accepts null
			// values.
			this.mParams.put("device_key", deviceKeyName);
			this.mListener = listener;
		}

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 159, 183, 110 })]
		public void deliverResponse(global::com.quadazo.apptoolkit.shared.drm.KeyExchange response)
		{
			this.mListener.onResponse(response);
		}
		
		[global::IKVM.Attributes.Signature("()Ljava/util/Map<Ljava/lang/String;Ljava/lang/String;>;")]
		protected internal override global::java.util.Map getParams()
		{
			return this.mParams;
		}

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Signature("(Lcom/quadazo/apptoolkit/shared/http/client/NetworkResponse;)Lcom/quadazo/apptoolkit/shared/http/client/Response<Lcom/quadazo/apptoolkit/shared/drm/KeyExchange;>;")]
		[global::IKVM.Attributes.LineNumberTable(36)]
		public override global::com.quadazo.apptoolkit.shared.http.client.Response parseNetworkResponse(global::com.quadazo.apptoolkit.shared.http.client.NetworkResponse response)
		{
			// The body goes to the store unparsed; whatever add returns is what the listener later
			// receives.
			return global::com.quadazo.apptoolkit.shared.http.client.Response.success(this.mStore.add(response.getBodyString()));
		}

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Public | global::IKVM.Attributes.Modifiers.Synthetic | global::IKVM.Attributes.Modifiers.Bridge)]
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		[global::IKVM.Attributes.LineNumberTable((ushort)14)]
		public override void deliverResponse(object obj)
		{
			// Untyped overload the base class calls; the cast throws InvalidCastException if a
			// non-null object of another type is passed.
			this.deliverResponse((global::com.quadazo.apptoolkit.shared.drm.KeyExchange)obj);
		}
	}
}
