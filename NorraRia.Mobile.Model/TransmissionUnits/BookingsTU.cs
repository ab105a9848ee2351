/*
 * Lists a client's bookings at one salon, whether online cancellation and rescheduling are
 * allowed, and each one's hours-before limit; nothing here enforces those limits.
 */
using System.Collections.Generic;

namespace NorraRia.Mobile.Model.TransmissionUnits
{
    public class BookingsTU
    {
        public int ClientId { get; set; }
        public int SalonId { get; set; }
        public List<BookingTU> Bookings {get; set; }

        public bool AllowOnlineBookingCancellation { get; set; }
        public int AllowOnlineBookingCancellationUpToHoursBefore { get; set; }

        public bool AllowOnlineBookingRescheduling { get; set; }
        public int AllowOnlineBookingReschedulingUpToHoursBefore { get; set; }
    }
}
