namespace com.quadazo.apptoolkit.shared.json.stream
{
	/// <summary>
	/// Writes compact JSON straight into a java.io.Writer or a java.lang.StringBuilder.
	/// </summary>
	public sealed class DefaultJsonWriter : java.lang.Object, JsonWriter
	{
		private java.io.Writer mWriter;
		private java.lang.StringBuilder mBuilder;
		// True after a value or a closed container, when the next element needs a comma first.
		private bool mComma;

		public DefaultJsonWriter(java.io.Writer writer)
		{
			mWriter = writer;
		}

		public DefaultJsonWriter(java.lang.StringBuilder builder)
		{
			mBuilder = builder;
		}

		private void write(string s)
		{
			if (mWriter != null)
				mWriter.write(s);
			else
				mBuilder.append(s);
		}

		private void emit(string s, bool more)
		{
			if (mComma)
				write(",");
			write(s);
			mComma = more;
		}

		private static string quote(string s)
		{
			global::System.Text.StringBuilder sb = new global::System.Text.StringBuilder("\"");
			foreach (char c in s)
			{
				if (c == '"' || c == '\\')
					sb.Append('\\').Append(c);
				else if (c < ' ' || c == '\u2028' || c == '\u2029')
					sb.Append("\\u").Append(((int)c).ToString("x4"));
				else
					sb.Append(c);
			}
			return sb.Append('"').ToString();
		}

		public void beginObject()
		{
			emit("{", false);
		}

		public void endObject()
		{
			write("}");
			mComma = true;
		}

		public void beginArray()
		{
			emit("[", false);
		}

		public void endArray()
		{
			write("]");
			mComma = true;
		}

		public void name(string name)
		{
			emit(quote(name) + ":", false);
		}

		public void value(string value)
		{
			emit(value == null ? "null" : quote(value), true);
		}

		public void value(long value)
		{
			emit(value.ToString(global::System.Globalization.CultureInfo.InvariantCulture), true);
		}

		public void value(bool value)
		{
			emit(value ? "true" : "false", true);
		}

		/// <summary>
		/// Closes the underlying Writer; a StringBuilder already holds the whole text.
		/// </summary>
		public void close()
		{
			if (mWriter != null)
				mWriter.close();
		}
	}
}
