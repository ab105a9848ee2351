/*
 * Holds one client's login data in a single object: the name, mobile number, pin and consent flags
 * going out, and the resolved ids, status and associated clients coming back. The nested enum
 * gives the possible login outcomes, including a comms error.
 */
using System;
using System.Collections.Generic;

namespace NorraRia.Mobile.Model.TransmissionUnits
{
    public class ClientLoginTU
    {
        public bool Busy { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string MobileNumber { get; set; }
        public int ClientId { get; set; }
        public int SalonId { get; set; }
        public string Pin { get; set; }
        public bool RemindMe { get; set; }
        public bool GDPRChecked { get; set; }
        public bool AllowMarketing { get; set; }
        public DateTime? GDPRCheckedDate { get; set; }
        public ClientLoginStatus Status { get; set; }
        /// <summary>
        /// Other client records linked to this login, each reduced to a name and a client id.
        /// </summary>
        public List<AssociatedClientTU> AssociatedClients { get; set; }
        /// <summary>
        /// Stored as integers rather than flags; what each value means is decided outside this
        /// class.
        /// </summary>
        public int NewsAndOffersNotifications { get; set; }
        public int BookingNotifications { get; set; }

        public class AssociatedClientTU
        {
            public string FirstName { get; set; }
            public string Surname { get; set; }
            public int ClientId { get; set; }
        }

        public enum ClientLoginStatus
        {
            Success,
            NotFound,
            Disabled,
            Duplicates,
            Failure,
            CommsError
        }
    }
}
