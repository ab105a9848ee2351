/*
 * Carries a start date and time as a string, plus a StylistId that may be null.
 */
namespace NorraRia.Mobile.Model.TransmissionUnits
{
    public class BookingSlotTU
    {
        public string StartDateTime { get; set; }
        public int? StylistId { get; set; }
    }
}
