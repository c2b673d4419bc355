/*
 * Holds three URLs read from a JSON object: the stream URL, the PDTB authorization URL and the
 * encrypted file URL. fromJson reads one object from a streaming JSON reader, picks out the known
 * keys, skips all others and rejects the result unless all three URLs are present. The class is
 * marked serializable for both Java and .NET, and its .NET serialization hooks hand the work to a
 * runtime serialization helper.
 */
#pragma warning disable 1591

namespace com.quadazo.apptoolkit.shared.drm
{
	using global::System;
	using global::System.Runtime.Serialization;
	using global::IKVM.Attributes;
	
	/// <summary>
	///  Represents StreamAuthorization. 
	/// </summary>
	[global::System.Serializable]
	[global::IKVM.Attributes.Implements(new string[] { "java.io.Serializable" })]
	public sealed partial class StreamAuthorization : java.lang.Object, java.io.Serializable.__Interface, global::System.Runtime.Serialization.ISerializable
	{
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
		private string mUrl;
		
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
		private string mPdtbAuthorizationUrl;
		
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
		private string mEncryptedFileUrl;
		
		public string getEncryptedFileUrl()
		{
			return this.mEncryptedFileUrl;
		}
		
		public string getPdtbAuthorizationUrl()
		{
			return this.mPdtbAuthorizationUrl;
		}

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 159, 158, 104, 103, 103, 103 })]
		public StreamAuthorization(string url, string pdtbAuthorizationUrl, string encryptedFileUrl)
		{
			this.mUrl = url;
			this.mPdtbAuthorizationUrl = pdtbAuthorizationUrl;
			this.mEncryptedFileUrl = encryptedFileUrl;
		}

		public string getUrl()
		{
			return this.mUrl;
		}

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Throws(new string[] { "java.io.IOException" })]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 159, 181, 98, 98, 98, 102, 107, 103, 109, 105, 122, 105, 109, 137, 134, 101, 102, 105, 139 })]
		public static global::com.quadazo.apptoolkit.shared.drm.StreamAuthorization fromJson(global::com.quadazo.apptoolkit.shared.json.stream.JsonReader @in)
		{
			// Each key overwrites its variable, so for
			// {"authorization_object_url":"a","pdtb_authorization_url":"b",…} the later key wins
			// and the URL is "b".
			string url = null;
			string pdtbAuthorizationUrl = null;
			string encryptedFileUrl = null;
			// The reader must be positioned on an object; beginObject consumes its opening brace
			// before the keys are read.
			@in.beginObject();
			while (@in.hasNext())
			{
				string keyString = @in.nextName();
				if (global::java.lang.String.instancehelper_equals(keyString, "url"))
				{
					url = @in.nextString();
				}
				else if (global::java.lang.String.instancehelper_equals(keyString, "pdtb_authorization_url") || global::java.lang.String.instancehelper_equals(keyString, "authorization_object_url"))
				{
					pdtbAuthorizationUrl = @in.nextString();
				}
				else if (global::java.lang.String.instancehelper_equals(keyString, "encrypted_file_url"))
				{
					encryptedFileUrl = @in.nextString();
				}
				else
				{
					// The values of unknown keys are skipped so that reading resumes at the next
					// name.
					@in.skipValue();
				}
			}
			@in.endObject();
			// All three URLs are required; a missing one throws IllegalArgumentException with no
			// message, which is not an IOException.
			if (url == null || pdtbAuthorizationUrl == null || encryptedFileUrl == null)
			{
				throw new global::java.lang.IllegalArgumentException();
			}
			return new global::com.quadazo.apptoolkit.shared.drm.StreamAuthorization(url, pdtbAuthorizationUrl, encryptedFileUrl);
		}

		[global::IKVM.Attributes.HideFromJava]
		[global::System.Security.SecurityCritical]
		void global::System.Runtime.Serialization.ISerializable.GetObjectData(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
		{
			// Serializes the fields through the runtime helper.
			global::ikvm.@internal.Serialization.writeObject(this, info);
		}

		[global::IKVM.Attributes.HideFromJava]
		protected StreamAuthorization(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
		{
			// Deserialization constructor that restores the fields through the same helper.
			global::ikvm.@internal.Serialization.readObject(this, info);
		}
	}
}
