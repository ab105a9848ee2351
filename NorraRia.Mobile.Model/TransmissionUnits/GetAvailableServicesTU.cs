/*
 * Asks for the services that can be booked, given the services already chosen.
 */
using System.Collections.Generic;

namespace NorraRia.Mobile.Model.TransmissionUnits
{
    public class GetAvailableServicesTU
    {
        public int CustomerId { get; set; }
        public int ClientId { get; set; }
        public List<int> SelectedServiceIds { get; set; }
        public bool RequiresAnotherService { get; set; }
        public int BookingId { get; set; }
    }
}
