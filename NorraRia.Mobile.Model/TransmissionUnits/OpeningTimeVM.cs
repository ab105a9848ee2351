/*
 * Holds one day's opening and closing times for a customer, and counts the day as closed when both
 * times are the same.
 */
using System;

namespace NorraRia.Mobile.Model.TransmissionUnits
{
    public class OpeningTimeVM
    {
        public int CustomerId { get; set; }
        public TimeSpan Open { get; set; }
        public TimeSpan Close { get; set; }
        public int DayOfWeek { get; set; }
        public bool IsOpen => !this.Open.Equals(this.Close);
    }
}
