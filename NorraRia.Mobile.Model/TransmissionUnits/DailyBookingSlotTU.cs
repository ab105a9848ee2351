/*
 * Groups the bookable slots for one day under that day's date, which is kept as a string.
 */
using System.Collections.Generic;


namespace NorraRia.Mobile.Model.TransmissionUnits
{
    public class DailyBookingSlotTU
    {
        public string Date { get; set; }
        public List<BookingSlotTU> BookingSlots { get; set; }
    }
}
