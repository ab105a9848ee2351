/*
 * Gives the first and last days of a date's month, both at midnight; the last is the day before
 * the next month's first.
 */
using System;

namespace NorraRia.Mobile.Core.Extensions
{
    public static class DateTimeExtensions
    {
        public static DateTime StartOfMonth(this DateTime date) => new DateTime(date.Year, date.Month, 1);

        public static DateTime EndOfMonth(this DateTime date) => date.StartOfMonth().AddMonths(1).AddDays(-1);
    }
}
