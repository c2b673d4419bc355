using System;
using System.Globalization;

namespace com.quadazo.apptoolkit.shared.util
{
	/// <summary>
	/// Formats dates in local time with their offset, e.g. "2024-05-01T14:03:09.250+02:00"; parse
	/// also takes "Z" and throws FormatException on other text.
	/// </summary>
	public sealed class DateTimeFormat
	{
		public enum PredefinedFormat
		{
			ISO_8601,
			ISO8601_DATE_TIME_NO_MILLIS
		}

		private string mPattern;

		private DateTimeFormat(string pattern)
		{
			mPattern = pattern;
		}

		public static DateTimeFormat getFormat(PredefinedFormat format)
		{
			return new DateTimeFormat(format == PredefinedFormat.ISO_8601 ? "yyyy-MM-dd'T'HH:mm:ss.fffK" : "yyyy-MM-dd'T'HH:mm:ssK");
		}

		public string format(java.util.Date date)
		{
			return DateTimeOffset.FromUnixTimeMilliseconds(date.getTime()).ToLocalTime().ToString(mPattern, CultureInfo.InvariantCulture);
		}

		public java.util.Date parse(string text)
		{
			return new java.util.Date(DateTimeOffset.ParseExact(text, mPattern, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal).ToUnixTimeMilliseconds());
		}
	}
}
