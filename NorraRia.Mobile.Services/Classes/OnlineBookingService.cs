/*
 * Client for a salon booking web API. Each method creates its own HttpClient and sets an
 * authorization header from the mobile number or a fixed key where needed. It then sends a request
 * to a path under the shared base address and turns the JSON reply into a model or
 * transmission-unit type with Newtonsoft.Json. No state passes between calls except that base
 * address. Salon lookup, the remote-access flag and push registration block until done, while the
 * rest return tasks. Only login, registration and push registration catch failures; the other
 * calls let exceptions reach the caller.
 */
using System.Net.Http;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.Model.TransmissionUnits;
using Newtonsoft.Json;
using NorraRia.Mobile.Services.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Threading.Tasks;

namespace NorraRia.Mobile.Services.Classes
{
	public class OnlineBookingService : IOnlineBookingService
	{
		/// <summary>
		/// Base address, resolved once per instance through WithApiUrl; every endpoint except
		/// GetRemoteAccess appends its path to this value.
		/// </summary>
		private string Url = "https://api.salon-booking.example".WithApiUrl();

		/// <summary>
		/// Fetches the salons for a mobile-app identifier and copies each returned entry into a
		/// Salon field by field. Besides passing the whole OpeningTimeList, it derives one
		/// opening-time value per weekday by calling GetOpeningTime for each day from Sunday
		/// through Saturday.
		/// </summary>
		public List<Salon> GetSalons(string salonIdentifier)
		{
			var httpClient = new HttpClient();

			var salonList = JsonConvert.DeserializeObject<SalonListVM>(httpClient.GetStringAsync(Url + "/api/XamarinApp?clientMobileAppIdentifier=" + salonIdentifier).Result);

			return salonList.Salons.Select(x =>new Salon {
				Latitude=x.Latitude,
				Longitude=x.Longitude,
				LogoAsString = x.LogoAsString,
				About= x.About,
				Address1=x.Address1,
				Address2=x.Address2,
				Address3=x.Address3,
				CustomerId=x.CustomerId,
				EmailAddress=x.EmailAddress,
				Facebook=x.Facebook,
				FullAddress=x.FullAddress,
				GooglePlus=x.GooglePlus,
				Instagram=x.Instagram,
				IgnoreHasHadColourService=x.IgnoreHasHadColourService,
				Pinterest=x.Pinterest,
				Postcode=x.Postcode,
				SalonName=x.SalonName,
				SalonNumber=x.SalonNumber,
				SmsNumber=x.SmsNumber,
				Logo=x.Logo,
				Town=x.Town,
				Twitter=x.Twitter,
				Website=x.Website,
				EnableOnlineBookingMobileOnly = x.EnableOnlineBookingMobileOnly,
				CustomOnlineBookingMessage=x.CustomOnlineBookingMessage,
				OpeningTimeList= x.OpeningTimeList,
				SundayOpeningTimes=x.GetOpeningTime(DayOfWeek.Sunday),
				MondayOpeningTimes=x.GetOpeningTime(DayOfWeek.Monday),
				TuesdayOpeningTimes=x.GetOpeningTime(DayOfWeek.Tuesday),
				WednesdayOpeningTimes=x.GetOpeningTime(DayOfWeek.Wednesday),
				ThursdayOpeningTimes=x.GetOpeningTime(DayOfWeek.Thursday),
				FridayOpeningTimes=x.GetOpeningTime(DayOfWeek.Friday),
				SaturdayOpeningTimes=x.GetOpeningTime(DayOfWeek.Saturday),

				EnableOnlineBookingDeposits = x.EnableOnlineBookingDeposits,
				WhoShouldPayDeposits = x.WhoShouldPayDeposits,

				DisableOnlineBooking = x.DisableOnlineBooking,
				OnlineBookingDisabledMessage=x.OnlineBookingDisabledMessage

			}).ToList();
		}

		/// <summary>
		/// Reads a bare JSON boolean from the remote-access path, so a body of true yields true;
		/// the call blocks on .Result until the reply arrives.
		/// </summary>
		public bool GetRemoteAccessControl()
		{
			var httpClient = new HttpClient();

			return JsonConvert.DeserializeObject<bool>(
				httpClient.GetStringAsync(
					Url + "/api/XamarinRemoteAccess").Result);
		}

		/// <summary>
		/// PUTs the booking request as JSON, authorized by the mobile number. The response task is
		/// waited on with .Result, and only reading its body is awaited.
		/// </summary>
		public async Task<CreateBookingTU> GetAvailableAppointmentsAsync(string mobileNumber, CreateBookingTU createBooking)
		{
			var httpClient = new HttpClient();

			httpClient.SetAuthorizationHeader(mobileNumber);

			return JsonConvert.DeserializeObject<CreateBookingTU>(await httpClient.PutAsJsonAsync(Url + "/api/XamarinGetAvailableAppointments", createBooking).Result.Content.ReadAsStringAsync());
		}

		/// <summary>
		/// Sets no authorization header, unlike the other booking calls; the DepositTU is PUT as
		/// JSON and the deserialized reply is returned in its place.
		/// </summary>
		public async Task<DepositTU> GetPaymentSenseAccessTokenAsync(DepositTU deposit)
		{
			var httpClient = new HttpClient();

			return JsonConvert.DeserializeObject<DepositTU>(await httpClient.PutAsJsonAsync(Url + "/api/XamarinDeposit", deposit).Result.Content.ReadAsStringAsync());
		}

		/// <summary>
		/// The customerId argument is sent in the SalonId field of the request.
		/// </summary>
		public async Task<CancelBookingTU> CancelBookingAsync(string mobileNumber, int clientId, int customerId, int bookingId)
		{
			var httpClient = new HttpClient();

			var cancelBooking = new CancelBookingTU
			{
				ClientId = clientId,
				BookingId = bookingId,
				SalonId = customerId
			};

			httpClient.SetAuthorizationHeader(mobileNumber);

			return JsonConvert.DeserializeObject<CancelBookingTU>(await httpClient.PostAsJsonAsync(Url + "/api/XamarinCancelBooking", cancelBooking).Result.Content.ReadAsStringAsync());
		}

		/// <summary>
		/// Sends the same kind of request, to the same XamarinGetAvailableAppointments path with
		/// the same header, as GetAvailableAppointmentsAsync.
		/// </summary>
		public async Task<CreateBookingTU> GetConfirmationAsync(string mobileNumber, CreateBookingTU createBooking)
		{
			var httpClient = new HttpClient();

			httpClient.SetAuthorizationHeader(mobileNumber);

			return JsonConvert.DeserializeObject<CreateBookingTU>(await httpClient.PutAsJsonAsync(Url + "/api/XamarinGetAvailableAppointments", createBooking).Result.Content.ReadAsStringAsync());
		}

		/// <summary>
		/// Posts the list of codes to the remote-access path, built from its own literal rather
		/// than Url. It authorizes with a fixed string instead of a mobile number and returns the
		/// reply deserialized as a list of RemoteAccess.
		/// </summary>
		public async Task<List<RemoteAccess>> GetRemoteAccess(List<string> remoteAccessCodes)
		{
			var httpClient = new HttpClient();

			httpClient.SetAuthorizationHeader("YOUR_REMOTE_ACCESS_KEY");

			return JsonConvert.DeserializeObject<List<RemoteAccess>>(await httpClient.PostAsJsonAsync("https://api.salon-booking.example/api/XamarinRemoteAccess".WithApiUrl(), remoteAccessCodes).Result.Content.ReadAsStringAsync());
		}

		public async Task<AvailableServicesTU> GetAvailableServicesAsync(string mobileNumber, int clientId, int customerId, int? bookingId)
		{
			var httpClient = new HttpClient();

			var getAvailableServices = new GetAvailableServicesTU
			{
				ClientId = clientId,
				BookingId = bookingId.GetValueOrDefault(0),
				CustomerId = customerId,
				RequiresAnotherService = false,
				SelectedServiceIds = new List<int>()
			};

			httpClient.SetAuthorizationHeader(mobileNumber);

			return JsonConvert.DeserializeObject<AvailableServicesTU>(await httpClient.PostAsJsonAsync(Url + "/api/XamarinGetAvailableServices", getAvailableServices).Result.Content.ReadAsStringAsync());
		}

		public async Task<BookingsTU> GetBookingsAsync(string mobileNumber, int clientId, int customerId)
		{
			var httpClient = new HttpClient();

			// As in CancelBookingAsync, customerId travels as SalonId.
			var bookingsTU = new BookingsTU
			{
				ClientId = clientId,
				SalonId = customerId
			};

			httpClient.SetAuthorizationHeader(mobileNumber);

			return JsonConvert.DeserializeObject<BookingsTU>(await httpClient.PostAsJsonAsync(Url + "/api/XamarinBookings", bookingsTU).Result.Content.ReadAsStringAsync());
		}

		public async Task<NotificationsTU> GetNotificationsAsync(string mobileNumber, int customerId)
		{
			var httpClient = new HttpClient();

			httpClient.SetAuthorizationHeader(mobileNumber);

			// The customer id goes in the path, so 42 gives Url followed by
			// /api/XamarinNotifications/42.
			var postUrl = string.Format("{0}/api/XamarinNotifications/{1}", Url, customerId);

			// The body is an empty string serialized as JSON; all the request data is in the path
			// and header.
			return JsonConvert.DeserializeObject<NotificationsTU>(await httpClient.PostAsJsonAsync(postUrl, "").Result.Content.ReadAsStringAsync());
		}

		/// <summary>
		/// Copies the seven fields of the Notification into a NotificationTU and posts it to the
		/// singular XamarinNotification path under the customer id, returning the deserialized
		/// reply.
		/// </summary>
		public async Task<NotificationTU> NotificationReadReceiptAsync(string mobileNumber, int customerId, Notification notification)
		{
			var httpClient = new HttpClient();

			var notificationTU = new NotificationTU()
			{
				CreatedDate = notification.CreatedDate,
				HasBeenRead = notification.HasBeenRead,
				MobileAppUserSalonNotificationId = notification.MobileAppUserSalonNotificationId,
				Deleted = notification.Deleted,
				Body = notification.Body,
				MobileAppPushNotificationId = notification.MobileAppPushNotificationId,
				Title = notification.Title
			};

			httpClient.SetAuthorizationHeader(mobileNumber);

			var postUrl = string.Format("{0}/api/XamarinNotification/{1}", Url, customerId);

			return JsonConvert.DeserializeObject<NotificationTU>(await httpClient.PostAsJsonAsync(postUrl, notificationTU).Result.Content.ReadAsStringAsync());
		}

		/// <summary>
		/// Sends no authorization header, because the mobile number and pin travel in the body.
		/// </summary>
		public async Task<ClientLoginTU> LoginAsync(string mobileNumber, string pin, int clientId, int customerId)
		{
			try
			{
				var httpClient = new HttpClient();

				var clientLoginTU = new ClientLoginTU
				{
					MobileNumber = mobileNumber,
					Pin = pin,
					SalonId = customerId,
					ClientId = clientId
				};

				return JsonConvert.DeserializeObject<ClientLoginTU>(await httpClient.PostAsJsonAsync(Url + "/api/XamarinClientLogin", clientLoginTU).Result.Content.ReadAsStringAsync());
			}
			catch
			{
				return new ClientLoginTU
				{
					Status = ClientLoginTU.ClientLoginStatus.CommsError
				};
			}
		}

		public async Task<RegisterTU> ReadyUpRegisterAsync(int customerId)
		{
			var httpClient = new HttpClient();

			// Awaits GetStringAsync directly, and there is no catch here, so request or parse
			// failures reach the caller.
			var registerTU = JsonConvert.DeserializeObject<RegisterTU>(await httpClient.GetStringAsync(string.Format("{0}/api/XamarinRegister?customerId={1}", Url, customerId)));

			// Overwrites whatever CustomerId the reply held, so the returned object always carries
			// the id that was asked for.
			registerTU.CustomerId = customerId;

			return registerTU;
		}

		public async Task<RegisterTU> RegisterAsync(RegisterTU register)
		{
			try
			{
				var httpClient = new HttpClient();

				return JsonConvert.DeserializeObject<RegisterTU>(await httpClient.PutAsJsonAsync(Url + "/api/XamarinRegister", register).Result.Content.ReadAsStringAsync());
			}
			catch
			{
				// On failure the caller's own object is changed in place and returned; on success
				// a new deserialized object is returned instead.
				register.Status = RegisterTU.RegisterStatus.CommsError;

				return register;
			}
		}

		public void RegisterPushNotification(string pushNotificationRegistrationId, string mobilePlatform, string mobileNumber, string mobileAppIdentifier, bool subscribedToNewsAndOffers)
		{
			try
			{
				var httpClient = new HttpClient();

				httpClient.SetAuthorizationHeader(mobileNumber);

				var xamarinAppDeviceRegistrationVM = new XamarinAppDeviceRegistrationVM
				{
					PushNotificationRegistrationId = pushNotificationRegistrationId,
					MobileNumber = mobileNumber,
					MobilePlatform = mobilePlatform,
					MobileAppIdentifier = mobileAppIdentifier,
					SubscribedToNewsAndOffers = subscribedToNewsAndOffers
				};

				// Waits synchronously and ignores the response, so a non-success status code
				// raises nothing.
				httpClient
					.PutAsJsonAsync(Url + "/api/XamarinRegisterPushNotification", xamarinAppDeviceRegistrationVM)
					.Wait();
			}
			catch(Exception ex)
			{
				// Exceptions are only written to the console; the caller is not told that
				// registration failed.
				System.Console.WriteLine(ex);
			}
		}
	}
}
