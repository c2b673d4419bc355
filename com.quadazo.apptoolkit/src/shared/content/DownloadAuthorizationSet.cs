/*
 * Pairs an optional user key with a copied list of URLs and serializes them as a JSON object with
 * "user_key" and a "urls" string array. writeJson omits the key when it is null, and fromJson
 * reads a missing key back as null, so a round trip keeps that case. hasUrl checks membership with
 * the list's contains.
 */
using java.lang;
using java.util;
using com.quadazo.apptoolkit.shared.json.stream;
using Object = java.lang.Object;
using String = java.lang.String;

namespace com.quadazo.apptoolkit.shared.content
{
	public sealed class DownloadAuthorizationSet : Object, JsonWritable
	{
		private string mUserKeyName;

		private ArrayList mUrls;

		public DownloadAuthorizationSet(string userKeyName, Collection urls)
		{
			mUserKeyName = userKeyName;
			// Copies the collection, so the caller can reuse or change it afterwards.
			mUrls = new ArrayList(urls);
		}

		public string getUserKeyName()
		{
			return mUserKeyName;
		}

		public Iterable getUrls()
		{
			return mUrls;
		}

		public bool hasUrl(string url)
		{
			// Linear search using string equality; for example, a set built from ["a","b"] gives
			// true for "b" and false for "c".
			return mUrls.contains(url);
		}

		public void writeJson(JsonWriter @out)
		{
			@out.beginObject();
			if (mUserKeyName != null)
			{
				@out.name("user_key");
				@out.value(mUserKeyName);
			}
			// "urls" is always written, even as an empty array.
			@out.name("urls");
			@out.beginArray();
			Iterator iterator = mUrls.iterator();
			while (true)
			{
				if (!iterator.hasNext())
				{
					break;
				}
				// The constructor accepts any Collection, so a non-string element only fails here,
				// when this cast throws during writing.
				string value = (string) iterator.next();
				@out.value(value);
			}
			@out.endArray();
			@out.endObject();
		}

		/// <summary>
		/// The key is read from "user_key", as writeJson writes it, and unknown keys are skipped.
		/// Missing fields give a null key and an empty URL list.
		/// </summary>
		public static DownloadAuthorizationSet fromJson(JsonReader @in)
		{
			string userKeyName = null;
			ArrayList arrayList = new ArrayList();
			@in.beginObject();
			while (true)
			{
				if (!@in.hasNext())
				{
					break;
				}
				string text = @in.nextName();
				if (String.instancehelper_equals(text, "user_key"))
				{
					userKeyName = @in.nextString();
				}
				else if (String.instancehelper_equals(text, "urls"))
				{
					@in.beginArray();
					while (true)
					{
						if (!@in.hasNext())
						{
							break;
						}
						arrayList.add(@in.nextString());
					}
					@in.endArray();
				}
				else
				{
					@in.skipValue();
				}
			}
			@in.endObject();
			return new DownloadAuthorizationSet(userKeyName, arrayList);
		}
	}
}
