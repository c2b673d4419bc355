/*
 * Wraps the outcome of an HTTP client call as one of two states, a result value made by success()
 * or an HttpClientError made by error(), since both constructors are private. Each constructor
 * nulls the field it does not fill, and isSuccess decides the state only by whether the error is
 * null. Callers read the outcome through getResult/getError or the result/clientError properties,
 * which return the same fields, and the nested Listener and ErrorListener interfaces let code
 * receive either side as a callback.
 */
namespace com.quadazo.apptoolkit.shared.http.client
{
	[global::IKVM.Attributes.Signature("<T:Ljava/lang/Object;>Ljava/lang/Object;")]
	public sealed class Response : global::java.lang.Object
	{
		/// <summary>
		/// Callback for the failure side, taking the same HttpClientError type a failed Response
		/// holds.
		/// </summary>
		public interface ErrorListener
		{
			
			void onErrorResponse(global::com.quadazo.apptoolkit.shared.http.client.HttpClientError hce);
		}

		/// <summary>
		/// Callback for the success side; the value arrives as object, so implementations cast it
		/// to the type they expect.
		/// </summary>
		[global::IKVM.Attributes.Signature("<T:Ljava/lang/Object;>Ljava/lang/Object;")]
		public interface Listener
		{
			
			[global::IKVM.Attributes.Signature("(TT;)V")]
			void onResponse(object obj);
		}

		/// <summary>
		/// Both constructors set this to false; it is public and not readonly, so callers may
		/// change it afterwards.
		/// </summary>
		public bool intermediate;

		[global::IKVM.Attributes.Signature("TT;")]
		internal object resultValue;

		internal global::com.quadazo.apptoolkit.shared.http.client.HttpClientError errorValue;

		/// <summary>
		/// Failure factory: the given error is stored and the result stays null.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Signature("<T:Ljava/lang/Object;>(Lcom/quadazo/apptoolkit/shared/http/client/HttpClientError;)Lcom/quadazo/apptoolkit/shared/http/client/Response<TT;>;")]
		[global::IKVM.Attributes.LineNumberTable(40)]
		public static global::com.quadazo.apptoolkit.shared.http.client.Response error(global::com.quadazo.apptoolkit.shared.http.client.HttpClientError error)
		{
			return new global::com.quadazo.apptoolkit.shared.http.client.Response(error);
		}

		/// <summary>
		/// Success factory: a null result still counts as success, because isSuccess looks only at
		/// the error.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Signature("<T:Ljava/lang/Object;>(TT;)Lcom/quadazo/apptoolkit/shared/http/client/Response<TT;>;")]
		[global::IKVM.Attributes.LineNumberTable(35)]
		public static global::com.quadazo.apptoolkit.shared.http.client.Response success(object result)
		{
			return new global::com.quadazo.apptoolkit.shared.http.client.Response(result);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Signature("(TT;)V")]
		[global::IKVM.Attributes.LineNumberTable(new byte[]
		{
			11, 232, 48, 231, 81, 103,
			103
		})]
		private Response(object result)
		{
			this.intermediate = false;
			this.resultValue = result;
			this.errorValue = null;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.LineNumberTable(new byte[]
		{
			16, 232, 43, 231, 86, 103,
			103
		})]
		private Response(global::com.quadazo.apptoolkit.shared.http.client.HttpClientError error)
		{
			this.intermediate = false;
			this.resultValue = null;
			this.errorValue = error;
		}

		/// <summary>
		/// For example, success(null) gives true, while error(e) with a non-null e gives false.
		/// </summary>
		public bool isSuccess()
		{
			return this.errorValue == null;
		}

		[global::IKVM.Attributes.Signature("()TT;")]
		public object getResult()
		{
			return this.resultValue;
		}

		public global::com.quadazo.apptoolkit.shared.http.client.HttpClientError getError()
		{
			return this.errorValue;
		}

		/// <summary>
		/// Property form of getResult, returning the same field.
		/// </summary>
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Public | global::IKVM.Attributes.Modifiers.Final)]
		public object result
		{
			[global::IKVM.Attributes.HideFromJava]
			get
			{
				return this.resultValue;
			}
			[global::IKVM.Attributes.HideFromJava]
			private set
			{
				this.resultValue = value;
			}
		}

		/// <summary>
		/// Property form of getError, returning the same field.
		/// </summary>
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Public | global::IKVM.Attributes.Modifiers.Final)]
		public global::com.quadazo.apptoolkit.shared.http.client.HttpClientError clientError
		{
			[global::IKVM.Attributes.HideFromJava]
			get
			{
				return this.errorValue;
			}
			[global::IKVM.Attributes.HideFromJava]
			private set
			{
				this.errorValue = value;
			}
		}
	}
}
