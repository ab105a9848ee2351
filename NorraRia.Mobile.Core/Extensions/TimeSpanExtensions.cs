using System;

namespace NorraRia.Mobile.Core.Extensions
{
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// A time of day: "17:30" on the 24-hour clock, else "5:30pm".
        /// </summary>
        public static string OutputTime(this TimeSpan time, bool twentyFourHour)
        {
            if (twentyFourHour)
            {
                return time.ToString("hh\\:mm");
            }

            var hour = time.Hours % 12 == 0 ? 12 : time.Hours % 12;
            return $"{hour}:{time.Minutes:00}{(time.Hours < 12 ? "am" : "pm")}";
        }

        /// <summary>
        /// The minutes and seconds left, such as "4:05".
        /// </summary>
        public static string OutputRemainTime(this TimeSpan time) => $"{(int) time.TotalMinutes}:{time.Seconds:00}";
    }
}
