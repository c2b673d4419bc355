namespace com.quadazo.apptoolkit.shared.content
{
	using JsonWritable = com.quadazo.apptoolkit.shared.json.stream.JsonWritable;
	using JsonWriter = com.quadazo.apptoolkit.shared.json.stream.JsonWriter;
	using JsonReader = com.quadazo.apptoolkit.shared.json.stream.JsonReader;
	using JsonUtil = com.quadazo.apptoolkit.shared.json.JsonUtil;
	using DateTimeFormat = com.quadazo.apptoolkit.shared.util.DateTimeFormat;

	/// <summary>
	/// Conveys information from a <see cref="ContentDownloadTaskFactory"/> about how to securely download
	/// and decrypt book content.
	/// <p>
	/// Each instance of this task uniquely identifies its associated book.  Other parameters
	/// may be specific only to the current session and may not be preserved across sessions.
	/// </summary>
	
	[System.Serializable]
	public sealed class DownloadAuthorization : java.lang.Object, java.io.Serializable.__Interface, JsonWritable
	{
		private string mUrl;
		private string mPdtbAuthorizationUrl;
		private string mEncryptedFileUrl;
		private java.util.Date mExpiration;

		public DownloadAuthorization(string url, string pdtbAuthorizationUrl, string encryptedFileUrl, java.util.Date expiration)
		{
			mUrl = url;
			mPdtbAuthorizationUrl = pdtbAuthorizationUrl;
			mEncryptedFileUrl = encryptedFileUrl;
			mExpiration = expiration;
		}

		public string getUrl()
		{
			return mUrl;
		}

		public string getPdtbAuthorizationUrl()
		{
			return mPdtbAuthorizationUrl;
		}

		public string getEncryptedFileUrl()
		{
			return mEncryptedFileUrl;
		}

		public java.util.Date getExpiration()
		{
			return mExpiration;
		}

		public void writeJson(JsonWriter @out)
		{
			@out.beginObject();
			@out.name("url");
			@out.value(mUrl);
			@out.name("pdtb_authorization_url");
			@out.value(mPdtbAuthorizationUrl);
			@out.name("encrypted_file_url");
			@out.value(mEncryptedFileUrl);
			// Expiration is optional; when null the key is omitted entirely rather than written as
			// null.
			if (mExpiration != null)
			{
				@out.name("expiration");
				@out.value(DateTimeFormat.getFormat(DateTimeFormat.PredefinedFormat.ISO8601_DATE_TIME_NO_MILLIS).format(mExpiration));
			}
			@out.endObject();
		}

		/// <summary>
		/// Reads the object written by writeJson and fails with JsonDeserializationException when
		/// "url", the authorization URL or "encrypted_file_url" is missing, as for other malformed
		/// JSON. Unknown keys are skipped.
		/// </summary>
		public static DownloadAuthorization fromJson(JsonReader @in)
		{
			string url = null;
			string pdtbAuthorizationUrl = null;
			string encryptedFileUrl = null;
			java.util.Date expiration = null;
			@in.beginObject();
			while (@in.hasNext())
			{
				string name = @in.nextName();
				if (name.Equals("url"))
				{
					url = @in.nextString();
				}
				else if (name.Equals("pdtb_authorization_url") || name.Equals("authorization_object_url"))
				{
					pdtbAuthorizationUrl = @in.nextString();
				}
				else if (name.Equals("encrypted_file_url"))
				{
					encryptedFileUrl = @in.nextString();
				}
				else if (name.Equals("expiration"))
				{
					// An explicit JSON null for "expiration" is treated like an absent key.
					string expirationStr = JsonUtil.nextStringOrNull(@in);
					if (expirationStr == null)
					{
						expiration = null;
					}
					else
					{
						expiration = DateTimeFormat.getFormat(DateTimeFormat.PredefinedFormat.ISO8601_DATE_TIME_NO_MILLIS).parse(expirationStr);
					}
				}
				else
				{
					@in.skipValue();
				}
			}
			@in.endObject();
			if (url == null || pdtbAuthorizationUrl == null || encryptedFileUrl == null)
			{
				throw new com.quadazo.apptoolkit.shared.json.exception.JsonDeserializationException();
			}
			return new DownloadAuthorization(url, pdtbAuthorizationUrl, encryptedFileUrl, expiration);
		}
	}

}
