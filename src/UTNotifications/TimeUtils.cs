/*
 * Converts times and whole-unit durations to seconds as int.
 */
namespace UTNotifications
{
    public sealed class TimeUtils {

		public static int ToSecondsFromNow (System.DateTime dateTime)
		{
			// The result is negative for past times, and the int cast truncates fractional seconds
			// toward zero.
			return (int)(dateTime - System.DateTime.Now).TotalSeconds;
		}

		public static int MinutesToSeconds (int minutes)
		{
			return minutes * 60;
		}

		public static int HoursToSeconds (int hours)
		{
			return hours * 60 * 60;
		}

		public static int DaysToSeconds (int days)
		{
			return days * 24 * 60 * 60;
		}

		public static int WeeksToSeconds (int weeks)
		{
			// The result fits in int only up to 3550 weeks; beyond that, unchecked arithmetic
			// wraps.
			return weeks * 7 * 24 * 60 * 60;
		}

	}
}
