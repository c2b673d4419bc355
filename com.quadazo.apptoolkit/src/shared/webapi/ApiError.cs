/*
 * Turns a JSON error object from a web API response into an exception that carries the error
 * message, plus an optional action name and URL. fromJson reads the object's fields, keeps
 * "error", "action_name" and "action_url", and ignores any others. It then builds the error
 * together with the network response.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

using com.quadazo.apptoolkit.shared.http.client;
using com.quadazo.apptoolkit.shared.json.stream;
using java.io;
using java.lang;

namespace com.quadazo.apptoolkit.shared.webapi
{
	[Serializable]
	public class ApiError : com.quadazo.apptoolkit.shared.http.client.HttpClientError
	{
		private string mActionName;

		private string mActionUrl;

		/// <summary>
		/// The reader must be at the start of an object. If "error" is absent, an
		/// IllegalArgumentException is thrown after the whole object is read, while absent action
		/// fields stay null.
		/// </summary>
		[IKVM.Attributes.Throws(new string[]
		{
			"java.io.IOException"
		})]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ApiError fromJson(JsonReader @in, NetworkResponse response)
		{
			string message = null;
			string actionName = null;
			string actionUrl = null;
			@in.beginObject();
			while (@in.hasNext())
			{
				string text = @in.nextName();
				if (java.lang.String.instancehelper_equals(text, "error"))
				{
					message = @in.nextString();
				}
				else if (java.lang.String.instancehelper_equals(text, "action_name"))
				{
					actionName = @in.nextString();
				}
				else if (java.lang.String.instancehelper_equals(text, "action_url"))
				{
					actionUrl = @in.nextString();
				}
				else
				{
					// Unknown fields are skipped so the reader stays at the next name.
					@in.skipValue();
				}
			}
			@in.endObject();
			if (message == null)
			{
				throw new IllegalArgumentException();
			}
			return new ApiError(message, actionName, actionUrl, response);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ApiError(string message, string actionName, string actionUrl, NetworkResponse response) : base(message, response)
		{
			this.mActionName = actionName;
			this.mActionUrl = actionUrl;
		}

		public virtual string getActionName()
		{
			return this.mActionName;
		}

		public virtual string getActionUrl()
		{
			return this.mActionUrl;
		}

		/// <summary>
		/// Deserialization constructor that only passes the data to the base class.
		/// </summary>
		[IKVM.Attributes.HideFromJava]
		protected ApiError(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
