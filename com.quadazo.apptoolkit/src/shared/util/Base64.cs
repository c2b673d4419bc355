namespace com.quadazo.apptoolkit.shared.util
{
	public sealed class Base64
	{
		/// <summary>
		/// Standard alphabet with padding; whitespace is skipped. flags 0 is the only form used.
		/// </summary>
		public static byte[] decode(string str, int flags)
		{
			return System.Convert.FromBase64String(str);
		}
	}
}
