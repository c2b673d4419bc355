/*
 * Holds the outcome of a cookie-session login, read from a JSON object that may carry an auth
 * token, an error message, both or neither. The only way to build one is fromJson, because the
 * constructor is private, and callers then read the two nullable fields through the getters.
 */
using System;
namespace com.quadazo.apptoolkit.shared.webapi
{
	public sealed class CookieSessionLoginResult : global::java.lang.Object
	{
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
		private string authToken;
		
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
		private string error;
		
		public string getError()
		{
			return this.error;
		}
		
		public string getAuthToken()
		{
			return this.authToken;
		}
		
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Throws("java.io.IOException")]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 159, 173, 98, 98, 102, 104, 103, 109, 105, 109, 137, 134, 98, 102 })]
		public static global::com.quadazo.apptoolkit.shared.webapi.CookieSessionLoginResult fromJson(global::com.quadazo.apptoolkit.shared.json.stream.JsonReader @in)
		{
			string authToken = null;
			string error = null;
			// The reader must be positioned at the start of an object, and endObject below
			// consumes its close, leaving the reader just past it.
			@in.beginObject();
			while (@in.hasNext())
			{
				string name = @in.nextName();
				if (java.lang.String.instancehelper_equals(name, "auth_token"))
				{
					// nextStringOrNull lets a JSON null come through as a null field. If a key
					// appears twice, the last value wins.
					authToken = com.quadazo.apptoolkit.shared.json.JsonUtil.nextStringOrNull(@in);
					continue;
				}
				if (java.lang.String.instancehelper_equals(name, "error"))
				{
					error = com.quadazo.apptoolkit.shared.json.JsonUtil.nextStringOrNull(@in);
					continue;
				}
				// Unknown keys have their whole value skipped, so the reader stays in step for the
				// next name.
				@in.skipValue();
			}
			@in.endObject();
			// An object with neither key still succeeds, giving a result whose two fields are both
			// null.
			return new global::com.quadazo.apptoolkit.shared.webapi.CookieSessionLoginResult(authToken, error);
		}
		
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 159, 156, 104, 103, 103 })]
		private CookieSessionLoginResult(string authToken, string error)
		{
			this.authToken = authToken;
			this.error = error;
		}
	}
}
