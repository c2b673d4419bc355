/*
 * Percent-encodes a string in form style. ASCII letters and digits and . - * _ are kept, space
 * becomes +, and every other run of characters is converted to bytes in the named charset and
 * written as %XX with uppercase hex digits. encode sizes a StringBuilder and delegates to
 * appendEncoded. That method groups consecutive characters needing encoding so a multi-char
 * sequence such as a surrogate pair goes through one getBytes call. Example: "a b&c" becomes
 * "a+b%26c".
 */
using System.Runtime.CompilerServices;
using IKVM.Attributes;
using IKVM.Runtime;

namespace com.quadazo.apptoolkit.shared.net
{
	public sealed class URLEncoder : global::java.lang.Object
	{
		private const string HEX_DIGITS = "0123456789ABCDEF";

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Throws(new string[]
		{
			"java.io.UnsupportedEncodingException"
		})]
		[LineNumberTable(new byte[]
		{
			159, 174, 111, 105
		})]
		public static string encode(string s, string charsetName)
		{
			// The 16 extra chars are only initial capacity; the builder grows as escapes lengthen
			// the output.
			global::java.lang.StringBuilder stringBuilder = new global::java.lang.StringBuilder(global::java.lang.String.instancehelper_length(s) + 16);
			// retainEscapes is false here, so an existing '%' is itself encoded: "50%" becomes
			// "50%25".
			URLEncoder.appendEncoded(stringBuilder, s, charsetName, false);
			return stringBuilder.toString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Throws(new string[]
		{
			"java.io.UnsupportedEncodingException"
		})]
		[LineNumberTable(new byte[]
		{
			159, 133, 130, 99, 144,
			98, 110, 104, 191, 0,
			149, 100, 111, 130, 136,
			127, 18, 102, 101, 139,
			138, 100, 226, 43, 233,
			88, 100, 150
		})]
		private static void appendEncoded(global::java.lang.StringBuilder sb, string s, string charsetName, bool retainEscapes)
		{
			if (s == null)
			{
				throw new global::java.lang.NullPointerException("s == null");
			}
			// Start index of the open run of characters needing encoding, or -1 when no run is
			// open.
			int encodeStart = -1;
			for (int i = 0; i < global::java.lang.String.instancehelper_length(s); i++)
			{
				char ch = global::java.lang.String.instancehelper_charAt(s, i);
				// Space passes this test through isRetained and is turned into '+' below.
				if ((ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z') || (ch >= '0' && ch <= '9') || URLEncoder.isRetained(ch) || (ch == '%' && retainEscapes))
				{
					if (encodeStart != -1)
					{
						// A safe character ends the run, so the pending run is encoded before this
						// character is written.
						URLEncoder.appendHex(sb, global::java.lang.String.instancehelper_substring(s, encodeStart, i), charsetName);
						encodeStart = -1;
					}
					if (ch == '%' && retainEscapes)
					{
						// An existing escape like "%2F" is copied unchanged. min keeps a '%' near
						// the end from reading past the string, and i += 2 plus the loop's i++
						// skips the two hex digits.
						int end = global::java.lang.Math.min(i + 3, global::java.lang.String.instancehelper_length(s));
						sb.append(global::java.lang.CharSequence.Cast(s), i, end);
						i += 2;
					}
					else if (ch == ' ')
					{
						sb.append('+');
					}
					else
					{
						sb.append(ch);
					}
				}
				else if (encodeStart == -1)
				{
					encodeStart = i;
				}
			}
			// A run still open at the end of the string is flushed here.
			if (encodeStart != -1)
			{
				URLEncoder.appendHex(sb, global::java.lang.String.instancehelper_substring(s, encodeStart, global::java.lang.String.instancehelper_length(s)), charsetName);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(28)]
		private static bool isRetained(char ch)
		{
			return global::java.lang.String.instancehelper_indexOf(" .-*_", ch) != -1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Throws(new string[]
		{
			"java.io.UnsupportedEncodingException"
		})]
		[LineNumberTable(new byte[]
		{
			22, 117, 39, 166
		})]
		private static void appendHex(global::java.lang.StringBuilder sb, string s, string charsetName)
		{
			// An unknown charset name makes getBytes throw UnsupportedEncodingException to
			// encode's caller. Example: "é" in UTF-8 gives the bytes C3 A9, written as %C3%A9.
			byte[] bytes = global::java.lang.String.instancehelper_getBytes(s, charsetName);
			for (int i = 0; i < bytes.Length; i++)
			{
				URLEncoder.appendHex(sb, bytes[i]);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			159, 123, 131, 105, 109
		})]
		private static void appendHex(global::java.lang.StringBuilder sb, byte b)
		{
			sb.append('%');
			sb.append(URLEncoder.byteToHexString(b));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(85)]
		private static string byteToHexString(byte b)
		{
			// Sign extension is harmless because both nibbles are masked with 15. Byte 0xE9 gives
			// -23; -23 >> 4 & 15 is 14 ('E') and -23 & 15 is 9, so the result is "E9".
			int value = (sbyte)b;
			return new global::java.lang.StringBuilder().append("").append(global::java.lang.String.instancehelper_charAt(HEX_DIGITS, value >> 4 & 15)).append(global::java.lang.String.instancehelper_charAt(HEX_DIGITS, value & 15)).toString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(25)]
		private URLEncoder()
		{
		}
	}
}
