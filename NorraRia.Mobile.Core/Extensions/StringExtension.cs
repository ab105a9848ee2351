using System;
using System.Globalization;

namespace NorraRia.Mobile.Core.Extensions
{
    public static class StringExtension
    {
        /// <summary>
        /// The whole number that the text holds, 0 for text that is no number.
        /// </summary>
        public static int ParseInt(this string value) => int.TryParse(value?.Trim(), out var result) ? result : 0;

        /// <summary>
        /// A day sent as yyyyMMdd.
        /// </summary>
        public static DateTime DateFromUrlSafeString(this string value) => DateTime.ParseExact(value, "yyyyMMdd", CultureInfo.InvariantCulture);
    }
}
