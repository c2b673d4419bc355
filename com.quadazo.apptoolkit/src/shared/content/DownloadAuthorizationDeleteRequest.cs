/*
 * Sends a DELETE to the given URL, with an Accept header for JSON and caching turned off. Any
 * response that is parsed counts as success, and the listener is told without the body being read.
 */
namespace com.quadazo.apptoolkit.shared.content
{
	using Response = com.quadazo.apptoolkit.shared.http.client.Response;
	using ErrorListener = com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener;
	using Listener = com.quadazo.apptoolkit.shared.http.client.Response.Listener;
	using Request = com.quadazo.apptoolkit.shared.http.client.Request;
	using NetworkResponse = com.quadazo.apptoolkit.shared.http.client.NetworkResponse;

	/// <summary>
	/// Request to delete a <see cref="DownloadAuthorization"/>. 
	/// </summary>
	public sealed class DownloadAuthorizationDeleteRequest : Request
	{
		private Listener mListener;

		public override Response parseNetworkResponse(NetworkResponse response)
		{
			// The body is ignored, and the success result is null.
			return Response.success(null);
		}

		
		public override sealed void deliverResponse(object response)
		{
			// Casts to java.lang.Void and forwards to the typed overload, which hands it to the
			// listener.
			deliverResponse((java.lang.Void)response);
		}

        public void deliverResponse(java.lang.Void response)
		{
			mListener.onResponse(response);
		}

		public DownloadAuthorizationDeleteRequest(string url, Listener listener, ErrorListener errorListener)
				: base(Method.DELETE, url, errorListener)
		{
			addHeader("Accept", "application/json");
			setShouldCache(false);
			mListener = listener;
		}
	}

}
