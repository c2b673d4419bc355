/*
 * Builds an uncached POST that registers a device push token. The params map holds the token and,
 * when development is true, a development flag; getParams exposes that map to the base request.
 * The reply body is never read: parseNetworkResponse always reports success with a null value, and
 * deliverResponse passes that null to the listener. Failures go to the error listener given to the
 * base request.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using IKVM.Attributes;
using IKVM.Runtime;

namespace com.quadazo.apptoolkit.shared.push
{
	[Signature("Lcom/quadazo/apptoolkit/shared/webapi/ApiRequest<Ljava/lang/Void;>;")]
	public sealed class PushDeviceTokenRegisterRequest : global::com.quadazo.apptoolkit.shared.webapi.ApiRequest
	{
		[Modifiers(Modifiers.Private | Modifiers.Final)]
		[Signature("Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Ljava/lang/Void;>;")]
		private global::com.quadazo.apptoolkit.shared.http.client.Response.Listener mListener;

		/// <summary>
		/// Built once in the constructor. getParams returns this map itself, not a copy, so changes
		/// made through the returned Map alter the sent parameters.
		/// </summary>
		[Modifiers(Modifiers.Private | Modifiers.Final)]
		[Signature("Ljava/util/HashMap<Ljava/lang/String;Ljava/lang/String;>;")]
		private global::java.util.HashMap mParams;

		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			159, 187, 110
		})]
		public void deliverResponse(global::java.lang.Void response)
		{
			mListener.onResponse(response);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			159, 137, 130, 108, 112,
			104, 107, 114, 99, 150,
			104
		})]
		[Signature("(Ljava/lang/String;Ljava/lang/String;ZLcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Ljava/lang/Void;>;Lcom/quadazo/apptoolkit/shared/http/client/Response$ErrorListener;)V")]
		public PushDeviceTokenRegisterRequest(string url, string token, bool development, global::com.quadazo.apptoolkit.shared.http.client.Response.Listener listener, global::com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener errorListener)
			: base(global::com.quadazo.apptoolkit.shared.http.client.Request.Method.POST, url, errorListener)
		{
			// Asks for a JSON reply even though parseNetworkResponse never reads the body.
			addHeader("Accept", "application/json");
			setShouldCache(false);
			mParams = new global::java.util.HashMap();
			mParams.put("token", token);
			// When the flag is false the key is left out rather than sent as "0". Example: token
			// "abc" with false gives only token=abc.
			if (development)
			{
				mParams.put("development", "1");
			}
			this.mListener = listener;
		}

		[Signature("()Ljava/util/Map<Ljava/lang/String;Ljava/lang/String;>;")]
		protected internal override global::java.util.Map getParams()
		{
			return mParams;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(40)]
		[Signature("(Lcom/quadazo/apptoolkit/shared/http/client/NetworkResponse;)Lcom/quadazo/apptoolkit/shared/http/client/Response<Ljava/lang/Void;>;")]
		public override global::com.quadazo.apptoolkit.shared.http.client.Response parseNetworkResponse(global::com.quadazo.apptoolkit.shared.http.client.NetworkResponse response)
		{
			// Any response that reaches parsing counts as success; neither its body nor its status
			// is examined here.
			return global::com.quadazo.apptoolkit.shared.http.client.Response.success(null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Modifiers(Modifiers.Public | Modifiers.Synthetic | Modifiers.Bridge | Modifiers.Volatile)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[LineNumberTable(16)]
		public override void deliverResponse(object obj)
		{
			// Untyped entry point that casts to Void; the only value parseNetworkResponse produces
			// is null.
			deliverResponse((java.lang.Void)obj);
		}
	}
}
