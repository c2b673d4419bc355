using System.Security.Cryptography;

namespace com.quadazo.apptoolkit.shared.util
{
	public sealed class Hmac
	{
		/// <summary>
		/// HMAC-SHA256 of data under key, as 64 lowercase hex characters.
		/// </summary>
		public static string hmac(byte[] key, byte[] data)
		{
			using (HMACSHA256 mac = new HMACSHA256(key))
			{
				return System.BitConverter.ToString(mac.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
			}
		}
	}
}
