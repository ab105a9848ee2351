/*
 * Describes one service line of a booking. BookingDescription joins ServiceName and StylistName
 * around " with ". BookingTime formats BookingServiceStartTime with the OutputTime extension and
 * appends ": ".
 */
using System;
using NorraRia.Mobile.Core.Extensions;

namespace NorraRia.Mobile.Model.TransmissionUnits
{
    public class BookingServiceTU
    {
        public int BookingServiceId { get; set; }
        public int ServiceId { get; set; }
        public string ServiceName { get; set; }
        public int StylistId { get; set; }
        public string StylistName { get; set; }
        public decimal Price { get; set; }
        public decimal Deposit { get; set; }
        public TimeSpan BookingServiceStartTime { get; set; }
        public int ServiceDuration { get; set; }
        public int ProcessTime { get; set; }

        public string BookingDescription => ServiceName + " with " + StylistName;
        public string BookingTime => BookingServiceStartTime.OutputTime(false) + ": ";
    }
}
