using System.Collections.Generic;
using System.Linq;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.Model.TransmissionUnits;
using Xamarin.Forms;

namespace NorraRia.Mobile.Classes
{
    /// <summary>
    /// What the app keeps on the device between starts: the client's mobile number, the PIN and
    /// client id at each salon, and the push registration. App keeps it as JSON in SecureStorage,
    /// and every change is saved through App.SaveLocalStorage.
    /// </summary>
    public class LocalStorage
    {
        public LocalStorage(string salonIdentifier)
        {
            SalonIdentifier = salonIdentifier;
        }

        public string SalonIdentifier { get; set; }

        public string MobileNumber { get; set; }

        public string PushNotificationRegistrationId { get; set; }

        public List<ClientSalon> ClientSalons { get; set; } = new List<ClientSalon>();

        /// <summary>
        /// Drops what belongs to the last run only: no salon is logged in until it logs in again.
        /// </summary>
        public void Clean()
        {
            foreach (var clientSalon in ClientSalons)
            {
                clientSalon.LoggedIn = false;
                clientSalon.Notifications.Clear();
            }
        }

        public ClientSalon EnsureClientSalon(int customerId)
        {
            var clientSalon = ClientSalons.FirstOrDefault(x => x.NorraRiaCustomerId == customerId);
            if (clientSalon == null)
            {
                clientSalon = new ClientSalon(customerId);
                ClientSalons.Add(clientSalon);
                App.SaveLocalStorage(this);
            }

            return clientSalon;
        }

        public void SetPinForClientSalon(ClientLoginTU clientLogin)
        {
            var clientSalon = EnsureClientSalon(clientLogin.SalonId);
            MobileNumber = clientLogin.MobileNumber;
            clientSalon.Pin = clientLogin.Pin;
            clientSalon.SalonClientId = clientLogin.ClientId;
            clientSalon.HasSubscribedToNewsAndOffers = clientLogin.AllowMarketing;
            clientSalon.LoggedIn = true;
            App.SaveLocalStorage(this);
        }

        public void UnsetPinForClientSalon(ClientLoginTU clientLogin) => ClearPinForClientSalon(clientLogin.SalonId);

        public void ClearPinForClientSalon(int customerId)
        {
            var clientSalon = EnsureClientSalon(customerId);
            clientSalon.Pin = null;
            clientSalon.LoggedIn = false;
            App.SaveLocalStorage(this);
        }

        public void SetPushNotificationRegistrationId(string pushNotificationRegistrationId)
        {
            PushNotificationRegistrationId = pushNotificationRegistrationId;
            App.SaveLocalStorage(this);
        }

        /// <summary>
        /// Registers the device's push token for the logged-in mobile number.
        /// </summary>
        public void EnsureRegisterForPushNotification()
        {
            if (string.IsNullOrEmpty(PushNotificationRegistrationId) || string.IsNullOrEmpty(MobileNumber))
            {
                return;
            }

            App.ApiService.RegisterPushNotification(PushNotificationRegistrationId, Device.RuntimePlatform, MobileNumber,
                SalonIdentifier, ClientSalons.Any(x => x.HasSubscribedToNewsAndOffers == true));
        }
    }
}
