/*
 * Builds a POST request that sends a DownloadAuthorizationSet as a JSON body and parses the JSON
 * reply into a DownloadAuthorizationList. getBodyString serializes the set into a fresh string
 * builder on every call, and getBodyContentType labels that body as JSON. parseNetworkResponse
 * turns reader and deserialization errors into a ParseError response. The listener gets the parsed
 * list through the object overload of deliverResponse.
 */
using java.io;
using java.lang;
using com.quadazo.apptoolkit.shared.http.client;
using com.quadazo.apptoolkit.shared.json.exception;
using com.quadazo.apptoolkit.shared.json.stream;
using Object = java.lang.Object;
using String = java.lang.String;

namespace com.quadazo.apptoolkit.shared.content
{
	public sealed class DownloadAuthorizationsSyncRequest : Request
	{
		private DownloadAuthorizationSet mInputSet;

		private Response.Listener mListener;

		public void deliverResponse(DownloadAuthorizationList response)
		{
			mListener.onResponse(response);
		}

		public DownloadAuthorizationsSyncRequest(string url, DownloadAuthorizationSet inputSet, Response.Listener listener, Response.ErrorListener errorListener)
			: base(Method.POST, url, errorListener)
		{
			addHeader("Accept", "application/json");
			setShouldCache(false);
			mInputSet = inputSet;
			mListener = listener;
		}

		public override string getBodyContentType()
		{
			return "application/json";
		}

		public override string getBodyString()
		{
			try
			{
				StringBuilder stringBuilder = new StringBuilder();
				DefaultJsonWriter defaultJsonWriter = new DefaultJsonWriter(stringBuilder);
				mInputSet.writeJson(defaultJsonWriter);
				// Closed only after writeJson has finished the top-level object, and before the
				// builder's text is taken.
				defaultJsonWriter.close();
				return stringBuilder.toString();
			}
			catch (IOException ex)
			{
				// Wrapped unchecked, so a write failure propagates to the caller instead of
				// becoming a ParseError.
				throw new RuntimeException(ex);
			}
		}

		public override Response parseNetworkResponse(NetworkResponse response)
		{
			try
			{
				NonBufferedJsonReader nonBufferedJsonReader = new NonBufferedJsonReader(response.getBodyString());
				return Response.success(DownloadAuthorizationList.fromJson(nonBufferedJsonReader));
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

		public override void deliverResponse(object obj)
		{
			// Expects the DownloadAuthorizationList from parseNetworkResponse; any other type
			// makes the cast throw.
			deliverResponse((DownloadAuthorizationList) obj);
		}
	}
}
