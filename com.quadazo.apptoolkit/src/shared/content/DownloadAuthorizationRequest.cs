/*
 * Builds a POST request that sends a user key as the "user_key" parameter, asks for JSON, and
 * parses the body into one DownloadAuthorization. A reader or deserialization failure is returned
 * as a ParseError response instead of being thrown. A parsed result reaches the listener through
 * the object overload of deliverResponse, which casts it and forwards it.
 */
using java.io;
using java.lang;
using java.util;
using com.quadazo.apptoolkit.shared.http.client;
using com.quadazo.apptoolkit.shared.json.exception;
using com.quadazo.apptoolkit.shared.json.stream;
using com.quadazo.apptoolkit.shared.webapi;
using Object = java.lang.Object;
using String = java.lang.String;

namespace com.quadazo.apptoolkit.shared.content
{
	public sealed class DownloadAuthorizationRequest : ApiRequest
	{
		private Response.Listener mListener;

		private HashMap mParams;

		public void deliverResponse(DownloadAuthorization response)
		{
			mListener.onResponse(response);
		}

		public DownloadAuthorizationRequest(string url, string userKeyName, Response.Listener listener, Response.ErrorListener errorListener)
			: base(Method.POST, url, errorListener)
		{
			addHeader("Accept", "application/json");
			setShouldCache(false);
			mParams = new HashMap();
			mParams.put("user_key", userKeyName);
			mListener = listener;
		}

		/// <summary>
		/// Returns the map built in the constructor, which holds only the user key.
		/// </summary>
		protected internal override Map getParams()
		{
			return mParams;
		}

		public override Response parseNetworkResponse(NetworkResponse response)
		{
			try
			{
				NonBufferedJsonReader nonBufferedJsonReader = new NonBufferedJsonReader(response.getBodyString());
				return Response.success(DownloadAuthorization.fromJson(nonBufferedJsonReader));
			}
			catch (IOException ex)
			{
				return Response.error(new ParseError(ex));
			}
			catch (JsonDeserializationException ex2)
			{
				return Response.error(new ParseError(ex2));
			}
		}

		/// <summary>
		/// The cast expects the DownloadAuthorization made by parseNetworkResponse; any other type
		/// throws InvalidCastException.
		/// </summary>
		public override void deliverResponse(object obj)
		{
			deliverResponse((DownloadAuthorization) obj);
		}
	}
}
