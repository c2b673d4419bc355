/*
 * Parses the network response body into a string and hands that string unchanged to the listener
 * supplied at construction. It builds on ApiRequest for the method, URL and error listener.
 */
namespace com.quadazo.apptoolkit.shared.webapi
{
using System.ComponentModel;
using System.Runtime.CompilerServices;


public sealed class StringRequest : com.quadazo.apptoolkit.shared.webapi.ApiRequest
{

private com.quadazo.apptoolkit.shared.http.client.Response.Listener mListener;

[MethodImpl(MethodImplOptions.NoInlining)]
public void deliverResponse(string response)
{
			this.mListener.onResponse(response);
		}

	[MethodImpl(MethodImplOptions.NoInlining)]
public StringRequest(int method, string url, com.quadazo.apptoolkit.shared.http.client.Response.Listener listener, com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener errorListener) : base(method, url, errorListener)
{
			this.mListener = listener;
		}

	[MethodImpl(MethodImplOptions.NoInlining)]
		public override com.quadazo.apptoolkit.shared.http.client.Response parseNetworkResponse(com.quadazo.apptoolkit.shared.http.client.NetworkResponse response)
		{
			// The response status is not checked here, so whatever body comes back is reported as
			// a success.
			return com.quadazo.apptoolkit.shared.http.client.Response.success(response.getBodyString());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[MethodImpl(MethodImplOptions.NoInlining)]
public override void deliverResponse(object obj)
		{
			// The untyped entry point casts the parsed object to string before forwarding it, and
			// the object always comes from the parse step above.
			deliverResponse((string) obj);
		}
}

}
