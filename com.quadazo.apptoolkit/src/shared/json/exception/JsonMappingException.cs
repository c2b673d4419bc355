/*
 * Unchecked exception for JSON mapping failures; because it extends RuntimeException, methods can
 * throw it without declaring it, and it offers the usual message and cause constructors.
 */
namespace com.quadazo.apptoolkit.shared.json.exception
{
	[global::System.Serializable]
	public class JsonMappingException : global::java.lang.RuntimeException
	{
		/// <summary>
		/// Creates the exception with no message and no cause.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.LineNumberTable(new byte[]
		{
			159, 169, 104
		})]
		public JsonMappingException()
		{
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.LineNumberTable(new byte[]
		{
			159, 173, 105
		})]
		public JsonMappingException(string message) : base(message)
		{
		}

		/// <summary>
		/// Keeps the underlying exception as the cause, so its stack trace stays attached to the
		/// mapping failure.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.LineNumberTable(new byte[]
		{
			159, 177, 106
		})]
		public JsonMappingException(string message, global::System.Exception cause) : base(message, cause)
		{
		}

		/// <summary>
		/// Cause-only form; the message is left to the base class.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.LineNumberTable(new byte[]
		{
			159, 181, 105
		})]
		public JsonMappingException(global::System.Exception cause) : base(cause)
		{
		}

		/// <summary>
		/// Deserialization constructor used by .NET serialization, since the class is marked
		/// Serializable; it hands the stored state to the base.
		/// </summary>
		[global::IKVM.Attributes.HideFromJava]
		protected JsonMappingException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}
	}
}
