/*
 * Parses JSON as a pull reader. peek() reads just far enough to classify the next token and caches
 * it in mPeeked, with its text in mValue, until a next*, begin or end call takes it. consume()
 * takes tokens, clears the cache and keeps mStack in step, pushing a state for each array or
 * object and popping it at the end. Characters come through current() and take(), which refill the
 * buffer from the Reader and count lines and columns for error messages. Callers must ask for
 * tokens in the order peek reports them.
 */
using System.Globalization;
using JsonDeserializationException = com.quadazo.apptoolkit.shared.json.exception.JsonDeserializationException;

namespace com.quadazo.apptoolkit.shared.json.stream
{
	/// <summary>
	/// Reads JSON token by token from a Reader, filling a buffer as it goes. Malformed input and
	/// calls that do not match the next token throw JsonDeserializationException.
	/// </summary>
	public class DefaultJsonReader : java.lang.Object, JsonReader
	{
		/// <summary>
		/// The state on top of mStack tells peek what comes next. An EMPTY_ container allows no
		/// comma and a NONEMPTY_ one requires one. DANGLING_NAME means a name was taken and a colon
		/// follows. The document states tell whether the top-level value has been read.
		/// </summary>
		private const int EMPTY_ARRAY = 1, NONEMPTY_ARRAY = 2, EMPTY_OBJECT = 3, DANGLING_NAME = 4, NONEMPTY_OBJECT = 5, EMPTY_DOCUMENT = 6, NONEMPTY_DOCUMENT = 7;

		// Maps the letter after a backslash to the character it stands for; 0 marks an invalid escape.
		private static char[] sEscapes;

		private com.quadazo.apptoolkit.shared.io.Reader mIn;
		private char[] mBuffer = new char[1024];
		private int mPos, mLimit, mLine, mColumn;
		/// <summary>
		/// Slot 0 holds the document state, which is why mDepth starts at 1. consume doubles the
		/// array when it is full, so nesting depth has no fixed limit.
		/// </summary>
		private int[] mStack = new int[32];
		private int mDepth = 1;
		private JsonToken mPeeked;
		// The text of the peeked name or scalar.
		private string mValue;
		private bool mLenient;

		public DefaultJsonReader(com.quadazo.apptoolkit.shared.io.Reader @in)
		{
			initEscapes();
			mIn = @in;
			mStack[0] = EMPTY_DOCUMENT;
		}

		/// <summary>
		/// Builds the shared escape table; later calls do nothing.
		/// </summary>
		public static void initEscapes()
		{
			if (sEscapes != null)
				return;
			// Covers ASCII only. Letters not listed stay 0, which readString treats as an invalid
			// escape.
			char[] table = new char[128];
			string from = "\"\\/bfnrt", to = "\"\\/\b\f\n\r\t";
			for (int i = 0; i < from.Length; i++)
				table[from[i]] = to[i];
			sEscapes = table;
		}

		private int current()
		{
			if (mPos == mLimit)
			{
				mPos = 0;
				mLimit = mIn.read(mBuffer, 0, mBuffer.Length);
				// End of input leaves mPos and mLimit both 0, so each later call tries the Reader
				// again and keeps returning -1.
				if (mLimit <= 0)
				{
					mLimit = 0;
					return -1;
				}
			}
			return mBuffer[mPos];
		}

		private int take()
		{
			int c = current();
			if (c != -1)
			{
				mPos++;
				if (c == '\n')
				{
					mLine++;
					mColumn = 0;
				}
				else
					mColumn++;
			}
			return c;
		}

		private int nonWhitespace()
		{
			int c;
			while ((c = take()) == ' ' || c == '\t' || c == '\n' || c == '\r')
			{
			}
			return c;
		}

		private JsonDeserializationException syntax(string message)
		{
			return new JsonDeserializationException(message + " at line " + getLineNumber() + " column " + getColumnNumber());
		}

		public JsonToken peek()
		{
			if (mPeeked != null)
				return mPeeked;
			int s = mStack[mDepth - 1];
			int c = nonWhitespace();
			if (s == EMPTY_OBJECT || s == NONEMPTY_OBJECT)
			{
				if (c == '}')
					return mPeeked = JsonToken.END_OBJECT;
				if (s == NONEMPTY_OBJECT)
				{
					// Example: {"a":1,} passes the comma, then fails with "Expected name" at the
					// brace, so trailing commas are rejected.
					if (c != ',')
						throw syntax("Unterminated object");
					c = nonWhitespace();
				}
				if (c != '"')
					throw syntax("Expected name");
				mValue = readString();
				return mPeeked = JsonToken.NAME;
			}
			if (s == DANGLING_NAME)
			{
				if (c != ':')
					throw syntax("Expected ':'");
				c = nonWhitespace();
				// Marked non-empty before the value is read, so the next peek in this object
				// requires a comma or a closing brace.
				mStack[mDepth - 1] = NONEMPTY_OBJECT;
			}
			else if (s == EMPTY_ARRAY || s == NONEMPTY_ARRAY)
			{
				if (c == ']')
					return mPeeked = JsonToken.END_ARRAY;
				if (s == NONEMPTY_ARRAY)
				{
					if (c != ',')
						throw syntax("Unterminated array");
					c = nonWhitespace();
				}
				mStack[mDepth - 1] = NONEMPTY_ARRAY;
			}
			else if (s == EMPTY_DOCUMENT)
				mStack[0] = NONEMPTY_DOCUMENT;
			else
			{
				// After the top-level value only end of input is accepted; for example "{} {}"
				// fails at the second brace unless the reader is lenient.
				if (c == -1)
					return mPeeked = JsonToken.END_DOCUMENT;
				if (!mLenient)
					throw syntax("Expected end of document");
			}
			switch (c)
			{
				case '{':
					return mPeeked = JsonToken.BEGIN_OBJECT;
				case '[':
					return mPeeked = JsonToken.BEGIN_ARRAY;
				case '"':
					mValue = readString();
					return mPeeked = JsonToken.STRING;
				case -1:
					throw syntax("End of input");
			}
			// A bare literal runs up to the next delimiter, which current() leaves unread for the
			// following peek. For example, 01 fails the number pattern and throws, and unquoted
			// words throw even when the reader is lenient.
			global::System.Text.StringBuilder sb = new global::System.Text.StringBuilder().Append((char)c);
			while ((c = current()) != -1 && "{}[]:,\" \t\r\n".IndexOf((char)c) < 0)
				sb.Append((char)take());
			mValue = sb.ToString();
			if (mValue == "true" || mValue == "false")
				return mPeeked = JsonToken.BOOLEAN;
			if (mValue == "null")
				return mPeeked = JsonToken.NULL;
			if (global::System.Text.RegularExpressions.Regex.IsMatch(mValue, "^-?(0|[1-9][0-9]*)(\\.[0-9]+)?([eE][+-]?[0-9]+)?$"))
				return mPeeked = JsonToken.NUMBER;
			throw syntax("Unexpected value " + mValue);
		}

		// Reads the rest of a string whose opening quote was taken.
		private string readString()
		{
			global::System.Text.StringBuilder sb = new global::System.Text.StringBuilder();
			for (int c; (c = take()) != '"'; sb.Append((char)c))
			{
				if (c == -1)
					throw syntax("Unterminated string");
				if (c != '\\')
					continue;
				c = take();
				if (c == 'u')
				{
					c = 0;
					for (int i = 0; i < 4; i++)
					{
						int h = take();
						if (h == -1 || !global::System.Uri.IsHexDigit((char)h))
							throw syntax("Malformed unicode escape");
						c = c * 16 + global::System.Uri.FromHex((char)h);
					}
				}
				else if (c < 0 || c >= 128 || (c = sEscapes[c]) == 0)
					throw syntax("Invalid escape");
			}
			return sb.ToString();
		}

		// Moves past the peeked token, which must be the expected one unless that is null.
		private JsonToken consume(JsonToken expected)
		{
			JsonToken t = peek();
			if (expected != null && t != expected)
				throw syntax("Expected " + expected + " but was " + t);
			mPeeked = null;
			// Scalars leave the stack alone because peek already moved the state when it read
			// them.
			if (t == JsonToken.BEGIN_ARRAY || t == JsonToken.BEGIN_OBJECT)
			{
				if (mDepth == mStack.Length)
					global::System.Array.Resize(ref mStack, mDepth * 2);
				mStack[mDepth++] = t == JsonToken.BEGIN_ARRAY ? EMPTY_ARRAY : EMPTY_OBJECT;
			}
			else if (t == JsonToken.END_ARRAY || t == JsonToken.END_OBJECT)
				mDepth--;
			else if (t == JsonToken.NAME)
				mStack[mDepth - 1] = DANGLING_NAME;
			return t;
		}

		public void beginObject()
		{
			consume(JsonToken.BEGIN_OBJECT);
		}

		public void endObject()
		{
			consume(JsonToken.END_OBJECT);
		}

		public void beginArray()
		{
			consume(JsonToken.BEGIN_ARRAY);
		}

		public void endArray()
		{
			consume(JsonToken.END_ARRAY);
		}

		public bool hasNext()
		{
			JsonToken t = peek();
			return t != JsonToken.END_OBJECT && t != JsonToken.END_ARRAY && t != JsonToken.END_DOCUMENT;
		}

		public string nextName()
		{
			consume(JsonToken.NAME);
			return mValue;
		}

		/// <summary>
		/// Returns a string, or a number as it was written.
		/// </summary>
		public string nextString()
		{
			consume(peek() == JsonToken.NUMBER ? JsonToken.NUMBER : JsonToken.STRING);
			return mValue;
		}

		public bool nextBoolean()
		{
			consume(JsonToken.BOOLEAN);
			return mValue == "true";
		}

		public void nextNull()
		{
			consume(JsonToken.NULL);
		}

		/// <summary>
		/// Counts nesting so that a whole value is consumed. For {"a":[1,2]} the depth goes 1, 2,
		/// then back to 0 at the closing brace, where the loop stops; a scalar ends the loop at
		/// once.
		/// </summary>
		public void skipValue()
		{
			int depth = 0;
			do
			{
				JsonToken t = consume(null);
				if (t == JsonToken.BEGIN_ARRAY || t == JsonToken.BEGIN_OBJECT)
					depth++;
				else if (t == JsonToken.END_ARRAY || t == JsonToken.END_OBJECT)
					depth--;
			}
			while (depth > 0);
		}

		// The text of a peeked number, or of a string holding one.
		private string number()
		{
			JsonToken t = peek();
			if (t != JsonToken.NUMBER && t != JsonToken.STRING)
				throw syntax("Expected a number but was " + t);
			return mValue;
		}

		public double nextDouble()
		{
			double d;
			if (!double.TryParse(number(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				throw syntax("Expected a number but was " + mValue);
			mPeeked = null;
			return d;
		}

		private long integer(long min, long max)
		{
			long l;
			double d;
			string s = number();
			// && binds before ||, so the range check applies to both parse paths. For example,
			// "1e3" fails as a long but parses as 1000.0, which is exact, giving 1000. "2.5"
			// throws, and nextInt throws for 3000000000.
			if (!long.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l)
				&& (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) || (l = (long)d) != d)
				|| l < min || l > max)
				throw syntax("Expected an integer but was " + s);
			mPeeked = null;
			return l;
		}

		public long nextLong()
		{
			return integer(long.MinValue, long.MaxValue);
		}

		public int nextInt()
		{
			return (int)integer(int.MinValue, int.MaxValue);
		}

		/// <summary>
		/// A lenient reader accepts further values after the top-level one.
		/// </summary>
		public void setLenient(bool lenient)
		{
			mLenient = lenient;
		}

		public void close()
		{
			mIn.close();
		}

		public int getLineNumber()
		{
			return mLine + 1;
		}

		public int getColumnNumber()
		{
			return mColumn + 1;
		}
	}
}
