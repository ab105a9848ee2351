/*
 * Carries the services on offer grouped into ServiceCategoryTU lists, the stylists as
 * StylistDetailTU, any existing booking, and deposit and booking-history values, on top of the
 * BaseTU fields.
 */
using System.Collections.Generic;

namespace NorraRia.Mobile.Model.TransmissionUnits
{
    public class AvailableServicesTU : BaseTU
    {
        // These are broken down by categories
        public List<ServiceCategoryTU> ServiceCategories { get; set; }

        public List<StylistDetailTU> Stylists { get; set; }
        public BookingTU ExistingBooking { get; set; }
        public bool ForceOnlineBookingDeposits { get; set; } = false;
        public int PreviousCompletedBookingCount { get; set; } = 0;
    }
}
