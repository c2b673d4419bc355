using System;
using System.Runtime.Serialization;

namespace com.quadazo.apptoolkit.shared.http.client
{
	/// <summary>
	/// A failed request: a transport failure (with its cause) or a reply (networkResponse) that
	/// could not be used.
	/// </summary>
	[Serializable]
	public class HttpClientError : global::java.lang.Exception
	{
		public NetworkResponse networkResponse;

		public HttpClientError()
		{
		}

		public HttpClientError(NetworkResponse response)
		{
			networkResponse = response;
		}

		public HttpClientError(string message, NetworkResponse response) : base(message)
		{
			networkResponse = response;
		}

		public HttpClientError(global::java.lang.Throwable cause) : base(cause)
		{
		}

		[global::IKVM.Attributes.HideFromJava]
		protected HttpClientError(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
