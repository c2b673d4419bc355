/*
 * Issues an HTTP DELETE through the ApiRequest base, which receives only the error listener.
 * parseNetworkResponse never looks at the NetworkResponse, so every reply that reaches it becomes
 * a success. The untyped deliverResponse overload then forwards that value to the typed one, which
 * calls the stored listener.
 */
using System;
namespace com.quadazo.apptoolkit.shared.webapi
{
	/// <summary>
	/// Sends a DELETE request with no parameters; any reply body is ignored and the
	/// listener gets null.
	/// </summary>
	[global::IKVM.Attributes.Signature("Lcom/quadazo/apptoolkit/shared/webapi/ApiRequest<Ljava/lang/Void;>;")]
	public sealed class DeleteRequest : global::com.quadazo.apptoolkit.shared.webapi.ApiRequest
	{
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
		[global::IKVM.Attributes.Signature("Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Ljava/lang/Void;>;")]
		private global::com.quadazo.apptoolkit.shared.http.client.Response.Listener mListener;
		
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Signature("(Ljava/lang/String;Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Ljava/lang/Void;>;Lcom/quadazo/apptoolkit/shared/http/client/Response$ErrorListener;)V")]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 159, 155, 107, 112, 104, 103 })]
		public DeleteRequest(string url, global::com.quadazo.apptoolkit.shared.http.client.Response.Listener listener, global::com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener errorListener) : base(Method.DELETE, url, errorListener)
		{
			// Only a header request: the body is never parsed, so the reply's content type has no
			// effect on the result.
			addHeader("Accept", "application/json");
			// Caching is disabled for this request.
			setShouldCache(false);
			this.mListener = listener;
		}
		
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 159, 168, 110 })]
		public void deliverResponse(global::java.lang.Void response)
		{
			// On the path from parseNetworkResponse, response is always null.
			this.mListener.onResponse(response);
		}
		
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Signature("(Lcom/quadazo/apptoolkit/shared/http/client/NetworkResponse;)Lcom/quadazo/apptoolkit/shared/http/client/Response<Ljava/lang/Void;>;")]
		[global::IKVM.Attributes.LineNumberTable((ushort) 21)]
		public override global::com.quadazo.apptoolkit.shared.http.client.Response parseNetworkResponse(global::com.quadazo.apptoolkit.shared.http.client.NetworkResponse response)
		{
			// Even an empty or non-JSON body yields success, because the body is never read.
			return global::com.quadazo.apptoolkit.shared.http.client.Response.success(null);
		}
		
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Public | global::IKVM.Attributes.Modifiers.Bridge | global::IKVM.Attributes.Modifiers.Synthetic)]
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		[global::IKVM.Attributes.LineNumberTable((ushort) 9)]
		public override void deliverResponse(object obj)
		{
			// Casting null to Void always succeeds, so the null from parseNetworkResponse reaches
			// the listener unchanged.
			this.deliverResponse((global::java.lang.Void) obj);
		}
	}
}
