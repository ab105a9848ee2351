/*
 * Plain data for a device registration: push registration id, platform, phone number, app
 * identifier and news-and-offers consent.
 */
namespace NorraRia.Mobile.Model
{
    public class XamarinAppDeviceRegistrationVM
    {
        public string PushNotificationRegistrationId { get; set; }
        public string MobilePlatform { get; set; }
        public string MobileNumber { get; set; }
        public string MobileAppIdentifier { get; set; }
        public bool SubscribedToNewsAndOffers { get; set; }
    }
}
