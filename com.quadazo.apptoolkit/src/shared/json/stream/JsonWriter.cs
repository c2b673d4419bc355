namespace com.quadazo.apptoolkit.shared.json.stream
{
	/// <summary>
	/// Writes JSON one token at a time; commas and colons are placed by the writer.
	/// </summary>
	public interface JsonWriter
	{
		void beginObject();
		void endObject();
		void beginArray();
		void endArray();
		void name(string name);
		void value(string value);
		void value(long value);
		void value(bool value);
		void close();
	}
}
