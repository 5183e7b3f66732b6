using System;
using System.Linq;

namespace AssayPlugIns.Utility
{
    public static class TimeHelpers
    {
        /// <summary>
        /// Creates dates and times from a string in the format HHMM
        /// </summary>
        /// <returns>A timespan, while mostly be treated as a DateTime</returns>
        /// <remarks>I use the system time span as it
        /// is exceptionally mature and easy to 
        /// handle, and it saves me building my 
        /// own structures</remarks>
        public static TimeSpan String24HourTimeToTimeSpan(string string24HourTime)
        {
            // Only the length is checked, not the digits or their range: "2460" gives one day, and
            // "0960" gives 10:00, because TimeSpan carries the extra minutes over. Non-digit text
            // makes int.Parse throw FormatException; a null string throws on Length.
            if (string24HourTime.Length != 4)
                throw new ArgumentException(
                    "24 Hour Time string expected to be 4 characters long");

            int Hours = int.Parse(string24HourTime.Substring(0, 2));
            int Minutes = int.Parse(string24HourTime.Substring(2, 2));

            return new TimeSpan(0, Hours, Minutes, 0);
        }

        /// <summary>
        /// Converts a timespan to a string in the hh:mm notation (i.e. 13:32)
        /// </summary>
        public static string ToStringHHMM(this TimeSpan t)
        {
            // "hh" shows only the hours part, so 25 hours prints as 01:00.
            return (t.ToString(@"hh\:mm"));
        }
    }
}
