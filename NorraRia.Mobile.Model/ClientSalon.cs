/*
 * A customer's link to one salon, with sign-up settings, a PIN, notifications and a login flag.
 * Only LoggedIn raises change notifications, through BaseViewModel. The other properties are
 * plain.
 */
using System.Collections.Generic;

namespace NorraRia.Mobile.Model
{
    public class ClientSalon : BaseViewModel
    {
        private bool _loggedIn;
       

        public ClientSalon(int customerId)
        {
            NorraRiaCustomerId = customerId;
            // Starts as an empty list, so a new instance has no null Notifications unless a caller
            // sets one.
            Notifications = new List<Notification>();
        }

        public int NorraRiaCustomerId { get; set; }

        public bool? HasSubscribedToNewsAndOffers { get; set; }

        public string Pin { get; set; }

        public int SalonClientId { get; set; }

        public List<Notification> Notifications { get; set; }

        public Salon Salon { get; set; }

        public bool LoggedIn
        {
            get { return _loggedIn; }
            set { SetProperty(ref _loggedIn, value); }
        }
    }
}
