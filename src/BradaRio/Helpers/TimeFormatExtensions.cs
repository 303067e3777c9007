/*
 * Formats a time span, or how long ago a time was, as days and hours or as hours and minutes.
 */
using System;

namespace BradaRio.Helpers
{
    public static class TimeFormatExtensions
    {
        public static string ToElapsedTimeBeforeString(this DateTime dateTime)
        {
            return $"{(DateTime.UtcNow - dateTime.ToUniversalTime()).Duration().ToDurationString()} ago";
        }

        public static string ToDurationString(this TimeSpan duration)
        {
            // A span of 24 hours or more shows days, as 1d 2h for 26 hours. A shorter span shows
            // hours and minutes, as 3h 5m.
            return duration.TotalHours >= 24 ? $"{(int)duration.TotalDays}d {duration.Hours}h" : $"{(int)duration.TotalHours}h {duration.Minutes}m";
        }
    }
}
