/*
 * Contract for the salon booking API client that OnlineBookingService implements. It covers salon
 * lookup, remote access, appointments, deposits, bookings, login, registration and notifications.
 * Most members return tasks, but GetSalons, GetRemoteAccessControl and RegisterPushNotification
 * are synchronous.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.Model.TransmissionUnits;

namespace NorraRia.Mobile.Services.Interfaces
{
    public interface IOnlineBookingService
    {
        List<Salon> GetSalons(string salonIdentifier);

        bool GetRemoteAccessControl();

        Task<CreateBookingTU> GetAvailableAppointmentsAsync(string mobileNumber, CreateBookingTU createBooking);

        Task<DepositTU> GetPaymentSenseAccessTokenAsync(DepositTU deposit);

        /// <summary>
        /// bookingId is nullable; the implementation sends null as 0.
        /// </summary>
        Task<AvailableServicesTU> GetAvailableServicesAsync(string mobileNumber, int clientId, int customerId, int? bookingId);

        Task<CancelBookingTU> CancelBookingAsync(string mobileNumber, int clientId, int customerId, int bookingId);

        Task<CreateBookingTU> GetConfirmationAsync(string mobileNumber, CreateBookingTU createBooking);

        Task<List<RemoteAccess>> GetRemoteAccess(List<string> remoteAccessCodes);

        Task<BookingsTU> GetBookingsAsync(string mobileNumber, int clientId, int customerId);

        /// <summary>
        /// The implementation reports communication failures through the returned Status instead of
        /// throwing.
        /// </summary>
        Task<ClientLoginTU> LoginAsync(string mobileNumber, string pin, int clientId, int customerId);

        /// <summary>
        /// The implementation returns registration data with CustomerId set to the argument.
        /// </summary>
        Task<RegisterTU> ReadyUpRegisterAsync(int customerId);

        Task<RegisterTU> RegisterAsync(RegisterTU register);

        void RegisterPushNotification(string pushNotificationRegistrationId, string mobilePlatform, string mobileNumber, string mobileAppIdentifier, bool subscribedToNewsAndOffers);

        Task<NotificationsTU> GetNotificationsAsync(string mobileNumber, int customerId);

        Task<NotificationTU> NotificationReadReceiptAsync(string mobileNumber, int customerId, Notification notification);
    }
}
