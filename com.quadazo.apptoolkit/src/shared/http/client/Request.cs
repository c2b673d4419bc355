using com.quadazo.apptoolkit.shared.net;

namespace com.quadazo.apptoolkit.shared.http.client
{
	/// <summary>
	/// One HTTP request: its method, URL, headers and body, how to parse the reply, and where the
	/// result or error goes. The body defaults to the form-encoded getParams().
	/// </summary>
	public abstract class Request : global::java.lang.Object
	{
		/// <summary>
		/// The method codes HttpClient implementations map to HTTP verbs.
		/// </summary>
		public static class Method
		{
			public const int GET = 0;
			public const int POST = 1;
			public const int PUT = 2;
			public const int DELETE = 3;
			public const int HEAD = 4;
			public const int OPTIONS = 5;
			public const int TRACE = 6;
			public const int PATCH = 7;
		}

		private int mMethod;

		private string mUrl;

		private Response.ErrorListener mErrorListener;

		private global::java.util.HashMap mHeaders = new global::java.util.HashMap();

		private bool mShouldCache = true;

		public Request(int method, string url, Response.ErrorListener errorListener)
		{
			mMethod = method;
			mUrl = url;
			mErrorListener = errorListener;
		}

		public int getMethod()
		{
			return mMethod;
		}

		public string getUrl()
		{
			return mUrl;
		}

		protected void addHeader(string name, string value)
		{
			mHeaders.put(name, value);
		}

		public global::java.util.Map getHeaders()
		{
			return mHeaders;
		}

		public void setShouldCache(bool shouldCache)
		{
			mShouldCache = shouldCache;
		}

		public bool shouldCache()
		{
			return mShouldCache;
		}

		/// <summary>
		/// Bounds the connect and each read alike.
		/// </summary>
		public int getTimeoutMs()
		{
			return 15000;
		}

		/// <summary>
		/// Form fields for the default body; null means no body.
		/// </summary>
		protected internal virtual global::java.util.Map getParams()
		{
			return null;
		}

		public virtual string getBodyContentType()
		{
			return "application/x-www-form-urlencoded; charset=UTF-8";
		}

		/// <summary>
		/// "name=value" pairs joined by '&amp;', both sides URL-encoded as UTF-8.
		/// </summary>
		public virtual string getBodyString()
		{
			global::java.util.Map fields = getParams();
			if (fields == null)
			{
				return null;
			}
			global::System.Text.StringBuilder sb = new global::System.Text.StringBuilder();
			foreach (global::java.util.Map.Entry entry in fields.entrySet())
			{
				if (sb.Length > 0)
				{
					sb.Append('&');
				}
				sb.Append(URLEncoder.encode((string)entry.getKey(), "UTF-8")).Append('=').Append(URLEncoder.encode((string)entry.getValue(), "UTF-8"));
			}
			return sb.ToString();
		}

		public virtual byte[] getBodyBytes()
		{
			string body = getBodyString();
			return body == null ? null : global::System.Text.Encoding.UTF8.GetBytes(body);
		}

		public abstract Response parseNetworkResponse(NetworkResponse response);

		/// <summary>
		/// Lets a subclass turn a failed reply into a more specific error.
		/// </summary>
		public virtual HttpClientError parseNetworkError(HttpClientError error)
		{
			return error;
		}

		public abstract void deliverResponse(object response);

		public void deliverError(HttpClientError error)
		{
			if (mErrorListener != null)
			{
				mErrorListener.onErrorResponse(error);
			}
		}
	}
}
