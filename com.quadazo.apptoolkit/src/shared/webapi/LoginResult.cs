/*
 * Holds an access token read from a JSON object, with no token meaning no result at all. fromJson
 * keeps only the access_token field and skips every other key, and the constructor rejects null.
 * So a reply missing the token fails in the constructor instead of producing an empty result.
 */
using System;
namespace com.quadazo.apptoolkit.shared.webapi
{
	public sealed class LoginResult : global::java.lang.Object
	{
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
		private string accessToken;
		
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Throws("java.io.IOException")]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 159, 169, 98, 102, 104, 103, 109, 137, 134, 98, 102 })]
		public static global::com.quadazo.apptoolkit.shared.webapi.LoginResult fromJson(global::com.quadazo.apptoolkit.shared.json.stream.JsonReader @in)
		{
			string accessToken = null;
			@in.beginObject();
			while (@in.hasNext())
			{
				string name = @in.nextName();
				if (java.lang.String.instancehelper_equals(name, "access_token"))
				{
					// Unlike CookieSessionLoginResult, this uses plain nextString. If the key
					// appears more than once, the last value wins.
					accessToken = @in.nextString();
				}
				else
				{
					@in.skipValue();
				}
			}
			@in.endObject();
			// If access_token never appeared, accessToken is still null here, and the constructor
			// throws IllegalArgumentException instead of an IOException.
			return new global::com.quadazo.apptoolkit.shared.webapi.LoginResult(accessToken);
		}
		
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 159, 155, 104, 99, 144, 103 })]
		public LoginResult(string accessToken)
		{
			// This check guarantees that getAccessToken never returns null.
			if (accessToken == null)
			{
				throw new global::java.lang.IllegalArgumentException("accessToken cannot be null");
			}
			this.accessToken = accessToken;
		}
		
		public string getAccessToken()
		{
			return this.accessToken;
		}
	}
}
