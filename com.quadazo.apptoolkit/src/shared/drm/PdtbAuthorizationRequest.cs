/*
 * Builds a GET web API request for a PDTB authorization document and produces a PdtbAuthorization
 * from the reply. parseNetworkResponse takes one of two paths. With no store, it parses the body
 * itself through PdtbAuthorization.fromXml. With a store, it hands the body to the store and
 * delivers whatever the store returns. deliverResponse forwards the result to the listener given
 * at construction.
 */
#pragma warning disable 1591

namespace com.quadazo.apptoolkit.shared.drm
{
	using global::System;
	
	[global::IKVM.Attributes.Signature("Lcom/quadazo/apptoolkit/shared/webapi/ApiRequest<Lcom/quadazo/apptoolkit/shared/drm/PdtbAuthorization;>;")]
	public sealed partial class PdtbAuthorizationRequest : com.quadazo.apptoolkit.shared.webapi.ApiRequest
	{
		/// <summary>
		/// Set once in the constructor and called in deliverResponse without a null check.
		/// </summary>
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
		[global::IKVM.Attributes.Signature("Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Lcom/quadazo/apptoolkit/shared/drm/PdtbAuthorization;>;")]
		private global::com.quadazo.apptoolkit.shared.http.client.Response.Listener mListener;
		
		/// <summary>
		/// May be null; a null store chooses the in-place XML parsing path in parseNetworkResponse
		/// instead of causing an error.
		/// </summary>
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
		private global::com.quadazo.apptoolkit.shared.drm.PdtbAuthorizationStore mStore;

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Signature("(Ljava/lang/String;Lcom/quadazo/apptoolkit/shared/drm/PdtbAuthorizationStore;Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Lcom/quadazo/apptoolkit/shared/drm/PdtbAuthorization;>;Lcom/quadazo/apptoolkit/shared/http/client/Response$ErrorListener;)V")]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 159, 163, 108, 112, 104, 103, 103 })]
		public PdtbAuthorizationRequest(string url, global::com.quadazo.apptoolkit.shared.drm.PdtbAuthorizationStore store, global::com.quadazo.apptoolkit.shared.http.client.Response.Listener listener, global::com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener errorListener)
			: base(global::com.quadazo.apptoolkit.shared.http.client.Request.Method.GET, url, errorListener)
		{
			// No parameters are sent with this GET; the header asks for the XML authorization
			// media type, and caching is off so a stored reply is not reused.
			this.addHeader("Accept", "application/x-pdtbao+xml");
			this.setShouldCache(false);
			this.mStore = store;
			this.mListener = listener;
		}

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 159, 188, 110 })]
		public void deliverResponse(global::com.quadazo.apptoolkit.shared.drm.PdtbAuthorization response)
		{
			this.mListener.onResponse(response);
		}
		
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 159, 172, 139, 108, 103, 127, 11, 98, 109, 98, 173 })]
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Signature("(Lcom/quadazo/apptoolkit/shared/http/client/NetworkResponse;)Lcom/quadazo/apptoolkit/shared/http/client/Response<Lcom/quadazo/apptoolkit/shared/drm/PdtbAuthorization;>;")]
		public override global::com.quadazo.apptoolkit.shared.http.client.Response parseNetworkResponse(global::com.quadazo.apptoolkit.shared.http.client.NetworkResponse response)
		{
			// The body is parsed directly only when no store was supplied; otherwise parsing is
			// left entirely to the store.
			if (this.mStore == null)
			{
				try
				{
					global::com.quadazo.apptoolkit.shared.io.StringReader stringReader = new global::com.quadazo.apptoolkit.shared.io.StringReader(response.getBodyString());
					// fromXml does not validate, so a well-formed document that lacks the expected
					// elements still gives a success, with null fields.
					global::com.quadazo.apptoolkit.shared.drm.PdtbAuthorization pdtbAuthorization = global::com.quadazo.apptoolkit.shared.drm.PdtbAuthorization.fromXml(stringReader);
					return global::com.quadazo.apptoolkit.shared.http.client.Response.success(pdtbAuthorization);
				}
				catch (global::java.io.IOException ex)
				{
					// Read and XML parse failures are wrapped in an unchecked RuntimeException and
					// thrown, rather than returned as an error response.
					throw new global::java.lang.RuntimeException(ex);
				}
				catch (global::com.quadazo.apptoolkit.shared.xml.XmlPullParserException ex2)
				{
					throw new global::java.lang.RuntimeException(ex2);
				}
			}
			// Any exception from the store is not caught here and leaves this method as it is.
			return global::com.quadazo.apptoolkit.shared.http.client.Response.success(this.mStore.add(response.getBodyString()));
		}

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Public | global::IKVM.Attributes.Modifiers.Synthetic | global::IKVM.Attributes.Modifiers.Bridge)]
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		[global::IKVM.Attributes.LineNumberTable((ushort)16)]
		public override void deliverResponse(object obj)
		{
			// Untyped overload the base class calls; a non-null object that is not a
			// PdtbAuthorization makes the cast throw.
			this.deliverResponse((global::com.quadazo.apptoolkit.shared.drm.PdtbAuthorization)obj);
		}
	}
}
