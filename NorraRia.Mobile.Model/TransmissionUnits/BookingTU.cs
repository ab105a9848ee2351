/*
 * Describes one booking with its service lines; TotalDeposit is stored as given and is not
 * computed here from the lines' Deposit values.
 */
using System;
using System.Collections.Generic;

namespace NorraRia.Mobile.Model.TransmissionUnits
{
    public class BookingTU
    {
        public int BookingId { get; set; }
        public int ClientId { get; set; }
        public int BookingStatusId { get; set; }
        public DateTime BookingDate { get; set; }
        public List<BookingServiceTU> BookingServices { get; set; }

        public decimal TotalDeposit { get; set; }
    }
}
