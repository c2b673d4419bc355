/*
 * Holds a list of DownloadAuthorization entries, finds one by URL, and reads or writes the list as
 * a JSON object whose "items" array holds each entry in order. fromJson and writeJson use the same
 * "items" key. A list written by writeJson can therefore be read back by fromJson, as long as the
 * entry's own JSON methods match each other.
 */
using java.lang;
using java.util;
using com.quadazo.apptoolkit.shared.json.stream;
using Object = java.lang.Object;
using String = java.lang.String;

namespace com.quadazo.apptoolkit.shared.content
{
	public sealed class DownloadAuthorizationList : Object, JsonWritable
	{
		private ArrayList mItems;

		public DownloadAuthorizationList(Collection items)
		{
			// Copies the caller's collection, so later changes to that collection do not reach
			// this list.
			mItems = new ArrayList(items);
		}

		public Iterable getItems()
		{
			return mItems;
		}

		/// <summary>
		/// Scans from the start and returns the first entry whose URL equals the argument. It
		/// returns null when nothing matches or the list is empty.
		/// </summary>
		public DownloadAuthorization @get(string url)
		{
			Iterator iterator = mItems.iterator();
			while (true)
			{
				if (!iterator.hasNext())
				{
					break;
				}
				DownloadAuthorization downloadAuthorization = (DownloadAuthorization) iterator.next();
				if (String.instancehelper_equals(downloadAuthorization.getUrl(), url))
				{
					return downloadAuthorization;
				}
			}
			return null;
		}

		public void writeJson(JsonWriter @out)
		{
			@out.beginObject();
			@out.name("items");
			@out.beginArray();
			Iterator iterator = mItems.iterator();
			while (true)
			{
				if (!iterator.hasNext())
				{
					break;
				}
				DownloadAuthorization downloadAuthorization = (DownloadAuthorization) iterator.next();
				downloadAuthorization.writeJson(@out);
			}
			@out.endArray();
			@out.endObject();
		}

		public static DownloadAuthorizationList fromJson(JsonReader @in)
		{
			ArrayList arrayList = new ArrayList();
			@in.beginObject();
			while (true)
			{
				if (!@in.hasNext())
				{
					break;
				}
				string text = @in.nextName();
				if (String.instancehelper_equals(text, "items"))
				{
					@in.beginArray();
					while (true)
					{
						if (!@in.hasNext())
						{
							break;
						}
						arrayList.add(DownloadAuthorization.fromJson(@in));
					}
					@in.endArray();
				}
				else
				{
					// Keys other than "items" are skipped, and a missing "items" key yields an
					// empty list.
					@in.skipValue();
				}
			}
			@in.endObject();
			return new DownloadAuthorizationList(arrayList);
		}
	}
}
