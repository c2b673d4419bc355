/*
 * Ten token kinds, each built once through the private constructor. DefaultJsonReader's peek
 * returns them, consume pushes and pops nesting according to them, and ToString supplies the names
 * seen in its errors, such as "Expected NAME but was STRING".
 */
namespace com.quadazo.apptoolkit.shared.json.stream
{
	/// <summary>
	/// Kinds of token a JsonReader can stand on. One instance per kind, so tokens compare by reference.
	/// </summary>
	public sealed class JsonToken : java.lang.Object
	{
		public static readonly JsonToken BEGIN_ARRAY = new JsonToken("BEGIN_ARRAY");
		public static readonly JsonToken END_ARRAY = new JsonToken("END_ARRAY");
		public static readonly JsonToken BEGIN_OBJECT = new JsonToken("BEGIN_OBJECT");
		public static readonly JsonToken END_OBJECT = new JsonToken("END_OBJECT");
		public static readonly JsonToken NAME = new JsonToken("NAME");
		public static readonly JsonToken STRING = new JsonToken("STRING");
		public static readonly JsonToken NUMBER = new JsonToken("NUMBER");
		public static readonly JsonToken BOOLEAN = new JsonToken("BOOLEAN");
		public static readonly JsonToken NULL = new JsonToken("NULL");
		public static readonly JsonToken END_DOCUMENT = new JsonToken("END_DOCUMENT");

		private readonly string mName;

		private JsonToken(string name)
		{
			mName = name;
		}

		public override string ToString()
		{
			return mName;
		}
	}
}
