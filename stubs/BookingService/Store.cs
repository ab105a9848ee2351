// Part of the booking service stand-in: the state that it seeds from data.json and keeps in memory.
using Newtonsoft.Json;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.Model.TransmissionUnits;

namespace NorraRia.BookingService
{
    public class Store
    {
        public List<SalonRecord> Salons { get; set; }
        public List<ClientRecord> Clients { get; set; }
        public List<BookingRecord> Bookings { get; set; }
        public List<NotificationRecord> Notifications { get; set; }
        public List<HonorificTU> Honorifics { get; set; }
        public List<GenderTU> Genders { get; set; }
        public bool RemoteAccessEnabled { get; set; }
        public string RemoteAccessKey { get; set; }

        public List<HoldRecord> Holds { get; } = new List<HoldRecord>();
        public List<XamarinAppDeviceRegistrationVM> DeviceRegistrations { get; } = new List<XamarinAppDeviceRegistrationVM>();

        /// <summary>
        /// Reads the seed; dates in it are given as days from today, so the seed never goes stale.
        /// </summary>
        public static Store Load(string path)
        {
            var store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path));
            foreach (var booking in store.Bookings)
                booking.BookingDate = DateTime.Today.AddDays(booking.DaysFromToday);
            foreach (var notification in store.Notifications)
                notification.CreatedDate = DateTime.Now.AddDays(notification.DaysFromToday);
            foreach (var client in store.Clients)
            {
                client.LastSkinTest = client.LastSkinTestDaysFromToday.HasValue ? DateTime.Today.AddDays(client.LastSkinTestDaysFromToday.Value) : null;
                client.NextSkinTestWarning = client.NextSkinTestWarningDaysFromToday.HasValue ? DateTime.Today.AddDays(client.NextSkinTestWarningDaysFromToday.Value) : null;
            }
            foreach (var service in store.Salons.Where(x => x.ServiceCategories != null).SelectMany(x => x.ServiceCategories.SelectMany(y => y.Services)))
            {
                service.LowestPrice = service.Stylists.Min(x => x.Price);
                service.HighestPrice = service.Stylists.Max(x => x.Price);
            }
            return store;
        }

        public int NextId(IEnumerable<int> ids) => ids.DefaultIfEmpty(0).Max() + 1;
    }

    public class SalonRecord
    {
        public string AppIdentifier { get; set; }
        public Salon Salon { get; set; }
        public List<StylistDetailTU> Stylists { get; set; } = new List<StylistDetailTU>();
        public List<ServiceCategoryTU> ServiceCategories { get; set; } = new List<ServiceCategoryTU>();
        public bool ShowPrices { get; set; }
        public bool ForceOnlineBookingDeposits { get; set; }
        public bool AllowOnlineBookingCancellation { get; set; }
        public int AllowOnlineBookingCancellationUpToHoursBefore { get; set; }
        public bool AllowOnlineBookingRescheduling { get; set; }
        public int AllowOnlineBookingReschedulingUpToHoursBefore { get; set; }
        public string RemoteAccessCode { get; set; }

        public int Id => Salon.CustomerId;

        public ServiceTU Service(int serviceId) => ServiceCategories.SelectMany(x => x.Services).FirstOrDefault(x => x.ServiceId == serviceId);
    }

    public class ClientRecord
    {
        public int ClientId { get; set; }
        public int SalonId { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string MobileNumber { get; set; }
        public string EmailAddress { get; set; }
        public string Pin { get; set; }
        public bool AllowMarketing { get; set; }
        public List<int> AssociatedClientIds { get; set; } = new List<int>();
        public bool HasHadColourService { get; set; }
        public int? LastSkinTestDaysFromToday { get; set; }
        public int? NextSkinTestWarningDaysFromToday { get; set; }
        public DateTime? LastSkinTest { get; set; }
        public DateTime? NextSkinTestWarning { get; set; }

        public bool MayActFor(int clientId) => clientId == ClientId || AssociatedClientIds.Contains(clientId);
    }

    public class BookingRecord
    {
        public const int Booked = 1;
        public const int Cancelled = 2;

        public int BookingId { get; set; }
        public int ClientId { get; set; }
        public int SalonId { get; set; }
        public int DaysFromToday { get; set; }
        public DateTime BookingDate { get; set; }
        public int BookingStatusId { get; set; } = Booked;
        public List<BookingServiceTU> BookingServices { get; set; }
        public decimal TotalDeposit { get; set; }
        public string PaymentAuthCode { get; set; }

        public DateTime Start => BookingDate.Date + BookingServices.Min(x => x.BookingServiceStartTime);
    }

    /// <summary>
    /// A slot held for five minutes while the client confirms.
    /// </summary>
    public class HoldRecord
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public int SalonId { get; set; }
        public DateTime Date { get; set; }
        public List<BookingServiceTU> BookingServices { get; set; }
        public DateTime Expires { get; set; }
    }

    public class NotificationRecord
    {
        public int MobileAppPushNotificationId { get; set; }
        public int MobileAppUserSalonNotificationId { get; set; }
        public int ClientId { get; set; }
        public int SalonId { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public bool HasBeenRead { get; set; }
        public bool Deleted { get; set; }
        public int DaysFromToday { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
