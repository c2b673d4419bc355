/*
 * Reads optional JSON strings so that a JSON null and an empty string both come back as null.
 */
namespace com.quadazo.apptoolkit.shared.json
{
	public sealed class JsonUtil : global::java.lang.Object
	{
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Throws(new string[]
		{
			"java.io.IOException"
		})]
		[global::IKVM.Attributes.LineNumberTable(new byte[]
		{
			159, 152, 109, 102, 130, 103,
			109, 130
		})]
		public static string nextStringOrNull(global::com.quadazo.apptoolkit.shared.json.stream.JsonReader @in)
		{
			// A JSON null is consumed with nextNull rather than nextString, and the method returns
			// null.
			if (@in.peek() == global::com.quadazo.apptoolkit.shared.json.stream.JsonToken.NULL)
			{
				@in.nextNull();
				return null;
			}
			string text = @in.nextString();
			// An empty string is also mapped to null, so callers need only one check for absent
			// and blank values.
			if (global::java.lang.String.instancehelper_equals(text, ""))
			{
				text = null;
			}
			return text;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.LineNumberTable(8)]
		public JsonUtil()
		{
		}
	}
}
