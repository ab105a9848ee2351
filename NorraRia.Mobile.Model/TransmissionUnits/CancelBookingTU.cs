/*
 * Carries the client, salon and booking ids for a cancellation, plus the outcomes that cancelling
 * can report.
 */
namespace NorraRia.Mobile.Model.TransmissionUnits
{
    public class CancelBookingTU
    {
        public int ClientId { get; set; }
        public int SalonId { get; set; }
        public int BookingId { get; set; }

        public enum CancelBookingStatus
        {
            Success,
            NotFound,
            HistoricBooking,
            BookingStatusNotCorrect,
            AllReadyCancelled,
            Failure
        }
    }
}
