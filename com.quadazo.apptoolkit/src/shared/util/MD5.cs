/*
 * Computes MD5 digests of bytes or strings, either as the raw 16-byte array or as a 32-character
 * lowercase hex string. Each call creates and disposes its own hasher, so calls share no state.
 */
using System.Text;

namespace com.quadazo.apptoolkit.shared.util
{
	public sealed class MD5 {
		public static byte[] md5Binary(byte[] b) {
			using (System.Security.Cryptography.MD5 md = System.Security.Cryptography.MD5.Create()) {
				byte[] digest = md.ComputeHash(b);
				return digest ;
			}
		}

		public static string md5(byte[] b) {
			using (System.Security.Cryptography.MD5 md = System.Security.Cryptography.MD5.Create()) {
				byte[] digest = md.ComputeHash(b);
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < digest.Length; i++) {
					// Masking gives 0 to 255, and "x" drops leading zeros, so the loop pads each
					// byte to two digits; for example, 0x0A becomes "0a".
					string s = (0xFF & digest[i]).ToString("x");
					while (s.Length < 2) {
						s = "0" + s;
					}
					sb.Append(s);
				}
				return sb.ToString();
			}
		}

		public static string md5(string s) {
			using (System.Security.Cryptography.MD5 md = System.Security.Cryptography.MD5.Create()) {
				// The string's bytes come from Encoding.Default, so its digest depends on that
				// encoding.
				byte[] digest = md.ComputeHash(Encoding.Default.GetBytes(s));
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < digest.Length; i++) {
					string x = (0xFF & digest[i]).ToString("x");
					while (x.Length < 2) {
						x = "0" + x;
					}
					sb.Append(x);
				}
				return sb.ToString();
			}
		}
	}
}
