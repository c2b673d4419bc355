/*
 * Turns a millisecond count into rough text, cutting it to whole minutes and splitting those into
 * hours and remaining minutes.
 */
namespace com.quadazo.apptoolkit.shared.util
{
	public sealed class TimeFormat {
		
		private TimeFormat ()
		{
			
		}
		
		/// <summary>
		/// Format milliseconds in a UI friendly way
		/// </summary>
		public static string formatTimeSpanMillis (int ms)
		{
			int seconds = ms / 1000;
			
			if (seconds < 60)
				return "less than 1 minute";

			int minutes = seconds/60;
			
			int hours = 0;
			int minutesRemaining = minutes;
			hours = minutesRemaining/60;
			minutesRemaining %= 60;
			
			// For example, 7,200,000 ms is 120 minutes, which is 2 hours with 0 left, giving "2
			// hours"; 3,660,000 ms gives "1 hour 1 minute".
			if (hours > 0 && minutesRemaining == 0)
				return hours == 1 ? "1 hour" : (hours + " hours");

			string msg = minutesRemaining == 1 ? "1 minute" : (minutesRemaining + " minutes");

			if (hours > 0)
				msg =  (hours == 1 ? "1 hour" : (hours + " hours")) + " " + msg;

			return msg;
		}
	}
}
