// Stand-in for the salon booking service and its payment page, which can't be had here. It answers
// every address that the app calls, with real logic over the state of a Store; nothing is canned.
using System.Net;
using Newtonsoft.Json;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.Model.TransmissionUnits;

namespace NorraRia.BookingService
{
    public static class BookingServiceHost
    {
        public static WebApplication Build(string[] args, string dataPath)
        {
            var store = Store.Load(dataPath);
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.ClearProviders();
            builder.Services.AddSingleton(store);
            var app = builder.Build();
            new Endpoints(store).Map(app);
            return app;
        }
    }

    public class Endpoints
    {
        private static readonly Random Random = new Random();
        private readonly Store _store;
        private bool _depositsPay;

        public Endpoints(Store store) => _store = store;

        public void Map(WebApplication app)
        {
            app.MapGet("/api/XamarinApp", (string clientMobileAppIdentifier) =>
                Json(new SalonListVM { Salons = _store.Salons.Where(x => x.AppIdentifier == clientMobileAppIdentifier).Select(x => x.Salon).ToList() }));
            app.MapPost("/api/XamarinClientLogin", Handle<ClientLoginTU>(Login));
            app.MapPost("/api/CustomisedMobileClientLogin", Handle<ClientLoginTU>(RemindOrLogin));
            app.MapGet("/api/XamarinRegister", (int customerId) =>
                Json(new RegisterTU { CustomerId = customerId, Honorifics = _store.Honorifics, Genders = _store.Genders }));
            app.MapPut("/api/XamarinRegister", Handle<RegisterTU>(Register));
            app.MapPost("/api/XamarinGetAvailableServices", Handle<GetAvailableServicesTU>(AvailableServices));
            app.MapPut("/api/XamarinGetAvailableAppointments", Handle<CreateBookingTU>(Appointments));
            app.MapPost("/api/XamarinBookings", Handle<BookingsTU>(Bookings));
            app.MapPost("/api/XamarinCancelBooking", Handle<CancelBookingTU>(CancelBooking));
            app.MapPost("/api/XamarinNotifications/{customerId:int}", (HttpRequest request, int customerId) => Locked(() => Notifications(request, customerId)));
            app.MapPost("/api/XamarinNotification/{customerId:int}", async (HttpRequest request, int customerId) =>
            {
                var notification = await Read<NotificationTU>(request);
                return Locked(() => ReadReceipt(request, customerId, notification));
            });
            app.MapPut("/api/XamarinRegisterPushNotification", Handle<XamarinAppDeviceRegistrationVM>(RegisterDevice));
            app.MapGet("/api/XamarinRemoteAccess", () => Json(_store.RemoteAccessEnabled));
            app.MapPost("/api/XamarinRemoteAccess", Handle<List<string>>(RemoteAccess));
            app.MapPut("/api/XamarinDeposit", Handle<DepositTU>(Deposit));
            app.MapGet("/Home/MobileAppDeposit", (int salonId, string orderId, int amount) => Locked(() => PaymentPage(salonId, orderId, amount)));
            // The salon sends a client a notification, as its own desk would before the push goes out.
            app.MapPost("/stub/notifications/{customerId:int}", async (HttpRequest request, int customerId) =>
            {
                var notification = await Read<NotificationTU>(request);
                return Locked(() => SendNotification(request, customerId, notification));
            });
            // Only a test calls this: the payment page answers unpaid until it is told to pay.
            app.MapPost("/stub/deposit-outcome", (bool pay) => Locked(() =>
            {
                _depositsPay = pay;
                return Results.Ok();
            }));
        }

        private Func<HttpRequest, Task<IResult>> Handle<T>(Func<HttpRequest, T, IResult> handler) => async request =>
        {
            var body = await Read<T>(request);
            return Locked(() => handler(request, body));
        };

        private IResult Locked(Func<IResult> handler)
        {
            lock (_store)
            {
                _store.Holds.RemoveAll(x => x.Expires <= DateTime.Now);
                return handler();
            }
        }

        private static async Task<T> Read<T>(HttpRequest request) =>
            JsonConvert.DeserializeObject<T>(await new StreamReader(request.Body).ReadToEndAsync());

        private static IResult Json(object value) => Results.Content(JsonConvert.SerializeObject(value), "application/json");

        private static string Key(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            return header.StartsWith("Basic ") ? header.Substring(6) : null;
        }

        /// <summary>
        /// The client at the salon whose mobile number the call carries; null for a stranger.
        /// </summary>
        private ClientRecord Caller(HttpRequest request, int salonId)
        {
            var mobileNumber = Key(request);
            return string.IsNullOrEmpty(mobileNumber) ? null : _store.Clients.FirstOrDefault(x => x.SalonId == salonId && x.MobileNumber == mobileNumber);
        }

        private SalonRecord Salon(int salonId) => _store.Salons.FirstOrDefault(x => x.Id == salonId);

        private ClientRecord FindClient(int salonId, string mobileNumberOrEmail) => string.IsNullOrEmpty(mobileNumberOrEmail)
            ? null
            : _store.Clients.FirstOrDefault(x => x.SalonId == salonId &&
                (x.MobileNumber == mobileNumberOrEmail || string.Equals(x.EmailAddress, mobileNumberOrEmail, StringComparison.OrdinalIgnoreCase)));

        private static string NewPin(ClientRecord client)
        {
            client.Pin = Random.Next(0, 10000).ToString("0000");
            Console.WriteLine($"[sms] {client.MobileNumber}: {client.Pin}");
            return client.Pin;
        }

        private IResult Login(HttpRequest request, ClientLoginTU login)
        {
            var client = FindClient(login.SalonId, login.MobileNumber);
            if (client == null || string.IsNullOrEmpty(login.Pin) || client.Pin != login.Pin)
            {
                login.Status = ClientLoginTU.ClientLoginStatus.NotFound;
                return Json(login);
            }

            return Json(new ClientLoginTU
            {
                Status = ClientLoginTU.ClientLoginStatus.Success,
                ClientId = client.ClientId,
                SalonId = client.SalonId,
                FirstName = client.FirstName,
                Surname = client.Surname,
                MobileNumber = client.MobileNumber,
                Pin = client.Pin,
                AllowMarketing = client.AllowMarketing,
                AssociatedClients = client.AssociatedClientIds
                    .Select(id => _store.Clients.First(x => x.ClientId == id))
                    .Select(x => new ClientLoginTU.AssociatedClientTU { ClientId = x.ClientId, FirstName = x.FirstName, Surname = x.Surname })
                    .ToList()
            });
        }

        private IResult RemindOrLogin(HttpRequest request, ClientLoginTU login)
        {
            if (!login.RemindMe)
                return Login(request, login);

            var client = FindClient(login.SalonId, login.MobileNumber);
            login.Pin = null;
            login.Status = client == null ? ClientLoginTU.ClientLoginStatus.NotFound : ClientLoginTU.ClientLoginStatus.Success;
            if (client != null)
                NewPin(client);
            return Json(login);
        }

        private IResult Register(HttpRequest request, RegisterTU register)
        {
            if (Salon(register.CustomerId) == null)
            {
                register.Status = RegisterTU.RegisterStatus.Failure;
                return Json(register);
            }

            if (FindClient(register.CustomerId, register.MobileNumber) != null)
            {
                register.Status = RegisterTU.RegisterStatus.AlreadyExists;
                return Json(register);
            }

            var client = new ClientRecord
            {
                ClientId = _store.NextId(_store.Clients.Select(x => x.ClientId)),
                SalonId = register.CustomerId,
                FirstName = register.Forename,
                Surname = register.Surname,
                MobileNumber = register.MobileNumber,
                EmailAddress = register.EmailAddress,
                AllowMarketing = register.AllowMarketing
            };
            _store.Clients.Add(client);
            NewPin(client);
            register.ClientId = client.ClientId;
            register.Status = RegisterTU.RegisterStatus.Success;
            return Json(register);
        }

        private IResult AvailableServices(HttpRequest request, GetAvailableServicesTU query)
        {
            var caller = Caller(request, query.CustomerId);
            if (caller == null || (query.ClientId != 0 && !caller.MayActFor(query.ClientId)))
                return Results.Unauthorized();

            var client = query.ClientId == 0 ? caller : _store.Clients.First(x => x.ClientId == query.ClientId);
            var salon = Salon(query.CustomerId);
            var existing = _store.Bookings.FirstOrDefault(x => x.BookingId == query.BookingId && caller.MayActFor(x.ClientId));
            return Json(new AvailableServicesTU
            {
                ClientId = client.ClientId,
                Status = Status.Success,
                ServiceCategories = salon.ServiceCategories,
                Stylists = salon.Stylists,
                ShowPrices = salon.ShowPrices,
                ForceOnlineBookingDeposits = salon.ForceOnlineBookingDeposits,
                PreviousCompletedBookingCount = _store.Bookings.Count(x => x.ClientId == client.ClientId && x.SalonId == salon.Id &&
                                                                           x.BookingStatusId == BookingRecord.Booked && x.Start < DateTime.Now),
                HasHadColourService = client.HasHadColourService,
                LastSkinTest = client.LastSkinTest,
                NextSkinTestWarning = client.NextSkinTestWarning,
                ExistingBooking = existing == null ? null : ToTU(existing)
            });
        }

        private IResult Appointments(HttpRequest request, CreateBookingTU booking)
        {
            var caller = Caller(request, booking.SalonId);
            if (caller == null || (booking.ClientId != 0 && !caller.MayActFor(booking.ClientId)))
                return Results.Unauthorized();

            var clientId = booking.ClientId == 0 ? caller.ClientId : booking.ClientId;
            var salon = Salon(booking.SalonId);
            var moving = booking.Reschedule ? booking.BookingId : 0;

            if (booking.MakeBooking)
                return Json(MakeBooking(booking, clientId, moving));

            // Whatever else is asked, the client's earlier hold is let go first.
            _store.Holds.RemoveAll(x => x.Id == booking.PendingBookingId && x.ClientId == clientId);

            if (booking.MakePendingBooking && booking.SelectedStartDateTime.HasValue)
            {
                var start = booking.SelectedStartDateTime.Value;
                var services = Fit(salon, booking.SelectedServices, start, moving);
                if (services == null)
                {
                    booking.Status = CreateBookingTU.CreateBookingStatus.SlotNotAvailable;
                    booking.BookingToConfirm = null;
                    return Json(booking);
                }

                var hold = new HoldRecord
                {
                    Id = _store.NextId(_store.Holds.Select(x => x.Id).Concat(new[] { booking.PendingBookingId })),
                    ClientId = clientId,
                    SalonId = salon.Id,
                    Date = start.Date,
                    BookingServices = services,
                    Expires = DateTime.Now.AddMinutes(5)
                };
                _store.Holds.Add(hold);
                booking.PendingBookingId = hold.Id;
                booking.BookingToConfirm = new BookingTU { BookingId = booking.BookingId, ClientId = clientId, BookingDate = hold.Date, BookingServices = services };
                booking.Status = CreateBookingTU.CreateBookingStatus.Success;
                return Json(booking);
            }

            booking.DailyBookingSlots = new List<DailyBookingSlotTU>();
            var month = new DateTime(booking.SelectedDate.Year, booking.SelectedDate.Month, 1);
            for (var day = month; day.Month == month.Month; day = day.AddDays(1))
            {
                var opening = Opening(salon, day);
                if (day < DateTime.Today || opening == null)
                    continue;

                var slots = new List<BookingSlotTU>();
                for (var time = opening.Open; time < opening.Close; time = time.Add(TimeSpan.FromMinutes(15)))
                {
                    if (Fit(salon, booking.SelectedServices, day + time, moving) != null)
                        slots.Add(new BookingSlotTU { StartDateTime = time.ToString("hh\\:mm") });
                }

                if (slots.Any())
                    booking.DailyBookingSlots.Add(new DailyBookingSlotTU { Date = day.ToString("yyyyMMdd"), BookingSlots = slots });
            }

            booking.Status = CreateBookingTU.CreateBookingStatus.Success;
            return Json(booking);
        }

        private CreateBookingTU MakeBooking(CreateBookingTU booking, int clientId, int moving)
        {
            var hold = _store.Holds.FirstOrDefault(x => x.Id == booking.PendingBookingId && x.ClientId == clientId);
            if (hold == null)
            {
                booking.Status = CreateBookingTU.CreateBookingStatus.SlotNotAvailable;
                booking.BookingToConfirm = null;
                return booking;
            }

            var record = _store.Bookings.FirstOrDefault(x => x.BookingId == moving && x.ClientId == clientId && x.BookingStatusId == BookingRecord.Booked);
            if (record == null)
            {
                record = new BookingRecord { BookingId = _store.NextId(_store.Bookings.Select(x => x.BookingId)), ClientId = clientId, SalonId = hold.SalonId };
                _store.Bookings.Add(record);
            }

            record.BookingDate = hold.Date;
            record.BookingServices = hold.BookingServices;
            record.TotalDeposit = booking.HasPaymentSenseDeposit ? booking.PaymentSenseDeposit.Value : 0;
            record.PaymentAuthCode = booking.HasPaymentSenseDeposit ? booking.PaymentSenseAuthCode : null;
            _store.Holds.Remove(hold);

            booking.BookingId = record.BookingId;
            booking.PendingBookingId = 0;
            booking.BookingToConfirm = ToTU(record);
            booking.Status = CreateBookingTU.CreateBookingStatus.Success;
            return booking;
        }

        private static OpeningTimeVM Opening(SalonRecord salon, DateTime day) =>
            salon.Salon.OpeningTimeList?.OpeningTimes.FirstOrDefault(x => x.DayOfWeek == (int) day.DayOfWeek && x.IsOpen);

        /// <summary>
        /// Places the services one after another from the start, each with the first of its chosen
        /// team members (any of them where none is chosen) who is free then and within the opening
        /// hours; null where one of them does not fit.
        /// </summary>
        private List<BookingServiceTU> Fit(SalonRecord salon, List<ServiceTU> selectedServices, DateTime start, int movingBookingId)
        {
            var opening = Opening(salon, start);
            if (opening == null || start < DateTime.Now || selectedServices == null || !selectedServices.Any())
                return null;

            var placed = new List<BookingServiceTU>();
            var current = start;
            foreach (var selected in selectedServices)
            {
                var service = salon.Service(selected.ServiceId);
                if (service == null)
                    return null;

                var chosen = (selected.Stylists ?? new List<StylistServiceInformationTU>()).Where(x => x.Selected).Select(x => x.StylistId).ToList();
                var stylist = service.Stylists
                    .Where(x => !chosen.Any() || chosen.Contains(x.StylistId))
                    .OrderBy(x => x.DiaryPosition)
                    .FirstOrDefault(x => current.TimeOfDay >= opening.Open &&
                                         current.AddMinutes(x.TotalTime) <= current.Date + opening.Close &&
                                         !Busy(salon.Id, x.StylistId, current, current.AddMinutes(x.TotalTime), movingBookingId));
                if (stylist == null)
                    return null;

                placed.Add(new BookingServiceTU
                {
                    BookingServiceId = placed.Count + 1,
                    ServiceId = service.ServiceId,
                    ServiceName = service.ServiceName,
                    StylistId = stylist.StylistId,
                    StylistName = stylist.KnownAs,
                    Price = stylist.Price,
                    BookingServiceStartTime = current.TimeOfDay,
                    ServiceDuration = stylist.MinutesToComplete,
                    ProcessTime = stylist.MinutesToProcess
                });
                current = current.AddMinutes(stylist.TotalTime);
            }

            return placed;
        }

        private bool Busy(int salonId, int stylistId, DateTime from, DateTime to, int movingBookingId)
        {
            var taken = _store.Bookings
                .Where(x => x.SalonId == salonId && x.BookingStatusId == BookingRecord.Booked && x.BookingId != movingBookingId)
                .SelectMany(x => x.BookingServices.Select(y => (x.BookingDate.Date, Service: y)))
                .Concat(_store.Holds.Where(x => x.SalonId == salonId).SelectMany(x => x.BookingServices.Select(y => (x.Date.Date, Service: y))));
            return taken.Any(x => x.Service.StylistId == stylistId &&
                                  x.Date + x.Service.BookingServiceStartTime < to &&
                                  from < x.Date + x.Service.BookingServiceStartTime + TimeSpan.FromMinutes(x.Service.ServiceDuration + x.Service.ProcessTime));
        }

        private static BookingTU ToTU(BookingRecord booking) => new BookingTU
        {
            BookingId = booking.BookingId,
            ClientId = booking.ClientId,
            BookingStatusId = booking.BookingStatusId,
            BookingDate = booking.BookingDate,
            BookingServices = booking.BookingServices,
            TotalDeposit = booking.TotalDeposit
        };

        private IResult Bookings(HttpRequest request, BookingsTU bookings)
        {
            var caller = Caller(request, bookings.SalonId);
            if (caller == null || !caller.MayActFor(bookings.ClientId))
                return Results.Unauthorized();

            var salon = Salon(bookings.SalonId);
            bookings.Bookings = _store.Bookings
                .Where(x => x.ClientId == bookings.ClientId && x.SalonId == salon.Id && x.BookingStatusId == BookingRecord.Booked)
                .OrderBy(x => x.Start)
                .Select(ToTU)
                .ToList();
            bookings.AllowOnlineBookingCancellation = salon.AllowOnlineBookingCancellation;
            bookings.AllowOnlineBookingCancellationUpToHoursBefore = salon.AllowOnlineBookingCancellationUpToHoursBefore;
            bookings.AllowOnlineBookingRescheduling = salon.AllowOnlineBookingRescheduling;
            bookings.AllowOnlineBookingReschedulingUpToHoursBefore = salon.AllowOnlineBookingReschedulingUpToHoursBefore;
            return Json(bookings);
        }

        private IResult CancelBooking(HttpRequest request, CancelBookingTU cancel)
        {
            var caller = Caller(request, cancel.SalonId);
            if (caller == null || !caller.MayActFor(cancel.ClientId))
                return Results.Unauthorized();

            var salon = Salon(cancel.SalonId);
            var booking = _store.Bookings.FirstOrDefault(x => x.BookingId == cancel.BookingId && x.ClientId == cancel.ClientId && x.SalonId == salon.Id);
            if (booking == null)
                return Results.NotFound();

            // The salon's rule: only a booking still far enough ahead may be cancelled online.
            if (booking.BookingStatusId == BookingRecord.Booked && salon.AllowOnlineBookingCancellation &&
                booking.Start >= DateTime.Now.AddHours(salon.AllowOnlineBookingCancellationUpToHoursBefore))
                booking.BookingStatusId = BookingRecord.Cancelled;
            return Json(cancel);
        }

        private IResult Notifications(HttpRequest request, int customerId)
        {
            var caller = Caller(request, customerId);
            if (caller == null)
                return Results.Unauthorized();

            return Json(new NotificationsTU
            {
                Notifications = _store.Notifications.Where(x => x.SalonId == customerId && x.ClientId == caller.ClientId).Select(ToTU).ToList()
            });
        }

        private IResult ReadReceipt(HttpRequest request, int customerId, NotificationTU notification)
        {
            var caller = Caller(request, customerId);
            if (caller == null)
                return Results.Unauthorized();

            var record = _store.Notifications.FirstOrDefault(x => x.SalonId == customerId && x.ClientId == caller.ClientId &&
                                                                  x.MobileAppUserSalonNotificationId == notification.MobileAppUserSalonNotificationId);
            if (record == null)
                return Results.NotFound();

            record.HasBeenRead = notification.HasBeenRead;
            record.Deleted = notification.Deleted;
            return Json(ToTU(record));
        }

        private IResult SendNotification(HttpRequest request, int customerId, NotificationTU notification)
        {
            var client = Caller(request, customerId);
            if (client == null)
                return Results.NotFound();

            var record = new NotificationRecord
            {
                MobileAppPushNotificationId = _store.NextId(_store.Notifications.Select(x => x.MobileAppPushNotificationId)),
                MobileAppUserSalonNotificationId = _store.NextId(_store.Notifications.Select(x => x.MobileAppUserSalonNotificationId)),
                ClientId = client.ClientId,
                SalonId = customerId,
                Title = notification.Title,
                Body = notification.Body,
                CreatedDate = DateTime.Now
            };
            _store.Notifications.Add(record);
            return Json(ToTU(record));
        }

        private static NotificationTU ToTU(NotificationRecord record) => new NotificationTU
        {
            MobileAppPushNotificationId = record.MobileAppPushNotificationId,
            MobileAppUserSalonNotificationId = record.MobileAppUserSalonNotificationId,
            Title = record.Title,
            Body = record.Body,
            HasBeenRead = record.HasBeenRead,
            Deleted = record.Deleted,
            CreatedDate = record.CreatedDate
        };

        private IResult RegisterDevice(HttpRequest request, XamarinAppDeviceRegistrationVM registration)
        {
            if (Key(request) != registration.MobileNumber || _store.Clients.All(x => x.MobileNumber != registration.MobileNumber))
                return Results.Unauthorized();

            _store.DeviceRegistrations.RemoveAll(x => x.PushNotificationRegistrationId == registration.PushNotificationRegistrationId);
            _store.DeviceRegistrations.Add(registration);
            Console.WriteLine($"[push] {registration.PushNotificationRegistrationId} registered for {registration.MobileNumber} ({registration.MobilePlatform}, {registration.MobileAppIdentifier})");
            return Results.Ok();
        }

        private IResult RemoteAccess(HttpRequest request, List<string> remoteAccessCodes)
        {
            if (Key(request) != _store.RemoteAccessKey)
                return Results.Unauthorized();

            return Json(_store.Salons
                .Where(x => x.RemoteAccessCode != null && remoteAccessCodes.Contains(x.RemoteAccessCode))
                .Select(x => new RemoteAccess { CustomerId = x.Id, SalonName = x.Salon.SalonName, RemoteAccessCode = x.RemoteAccessCode })
                .ToList());
        }

        private IResult Deposit(HttpRequest request, DepositTU deposit)
        {
            deposit.AccessToken = new AccessTokenTU
            {
                Id = Guid.NewGuid().ToString(),
                ExpiresAt = (int) DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds()
            };
            return Json(deposit);
        }

        /// <summary>
        /// The payment gateway's page, a billing stand-in: its script hands the app the result, which
        /// is declined unless a test has told it to pay.
        /// </summary>
        private IResult PaymentPage(int salonId, string orderId, int amount)
        {
            var result = _depositsPay
                ? new { StatusCode = 0, AuthCode = "AUTH" + Random.Next(100000, 999999) }
                : new { StatusCode = 5, AuthCode = (string) null };
            var salonName = WebUtility.HtmlEncode(Salon(salonId)?.Salon.SalonName);
            var html = $"<html><body><h1>{salonName}</h1><p>Order {WebUtility.HtmlEncode(orderId)}: deposit of £{amount / 100m:0.00}</p>" +
                       $"<script>invokeCSharpAction('{JsonConvert.SerializeObject(result)}');</script></body></html>";
            return Results.Content(html, "text/html");
        }
    }
}
