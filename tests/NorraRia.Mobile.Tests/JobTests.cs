using System.Net.Http;
using System.Text.RegularExpressions;
using NorraRia.BookingService;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.Model.TransmissionUnits;
using NorraRia.Mobile.Services.Classes;
using Plugin.Badge;
using Xunit;

namespace NorraRia.Mobile.Tests
{
    /// <summary>
    /// One test a job, run the way a client would: touches on the phone stand-in, against the
    /// booking service stand-in.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Touches from a logged-in salon page to the calendar for a single blow dry with one
        /// stylist. Tests that only need a held slot reuse it with PickFirstFreeTime.
        /// </summary>
        private static readonly string[] BlowDryWithAnna = { "tap Make Booking", "tap Cut and Finish", "tap Blow Dry", "tap Next", "tap Anna", "tap Next" };

        /// <summary>
        /// On the calendar, taps the first day that can be picked (in the next month where this one
        /// has none left), then the first free time, with the booking service lost in between when
        /// asked.
        /// </summary>
        private static string PickFirstFreeTime(Session session, string calendar, bool offline = false)
        {
            // A pickable day appears on a screen line of its own as "[n] (d)", a numbered button
            // holding the day. Multiline lets ^ and $ match each line rather than the whole
            // screen.
            var day = Regex.Match(calendar, @"^\[(\d+)\] \(\d+\)$", RegexOptions.Multiline);
            if (!day.Success)
            {
                // When no pickable day is left this month, button 2 moves the calendar on one
                // month. Only one further month is tried.
                calendar = session.Do("tap 2");
                day = Regex.Match(calendar, @"^\[(\d+)\] \(\d+\)$", RegexOptions.Multiline);
            }

            // Taps the day by the button number captured from the brackets. The free times are
            // then listed from 1, so "tap 1" takes the earliest.
            session.Do($"tap {day.Groups[1].Value}");
            // Cutting the service off after the day is chosen but before the time makes the hold
            // request fail, which is how the Problem page is reached.
            if (offline)
                session.Offline();
            return session.Do("tap 1");
        }

        [Fact]
        public void Start_ShowsTheSalonListOrTheOnlySalon()
        {
            using var session = new Session();
            var screen = session.Phone.Screen();
            // With several salons the start page lists them all.
            Assert.Contains("Norra Ria Central", screen);
            Assert.Contains("Norra Ria Harbour", screen);
            Assert.Contains("Norra Ria Old Town", screen);

            // Leaving only salon 102 in the store and restarting makes the app open straight on
            // that salon's page instead of the list.
            session.Store.Salons.RemoveAll(x => x.Id != 102);
            Assert.Contains("==== Norra Ria Harbour ====", session.Restart());

            // With the service lost, the restart shows the communication error instead of any
            // salon.
            session.Offline();
            Assert.Contains("unable to communicate with the booking service", session.Restart());
        }

        [Fact]
        public void SalonSummary_ShowsDetailsAndHoursOrTheDisabledMessage()
        {
            using var session = new Session();
            var screen = session.Do("tap Norra Ria Central");
            foreach (var text in new[] { "Riverton", "Our flagship salon", "12 High Street, Riverton, RV1 2AB", "01632 960101", "central@norraria.example", "www.norraria.example/central", "(Login)", "(Register)" })
                Assert.Contains(text, screen);
            // \s+ lets any layout sit between a day's name and its hours. A day with no hours
            // shows as Closed.
            Assert.Matches(@"Sunday\s+Closed\s+Monday\s+09:00 - 17:30", screen);

            screen = session.Do("back", "tap Norra Ria Old Town");
            // A salon with online booking disabled shows its message and offers no Login button.
            Assert.Contains("Online booking is closed while we refurbish", screen);
            Assert.DoesNotContain("(Login)", screen);
        }

        [Fact]
        public void ContactLinks_OpenOnTheDevice()
        {
            using var session = new Session();
            session.Do("tap Norra Ria Central", "tap Call us", "tap Email us", "tap Find us", "tap View us", "tap Privacy Policy");
            Assert.Contains("[launcher] tel:01632 960101", session.Printed);
            Assert.Contains("[launcher] mailto:central@norraria.example", session.Printed);
            Assert.Contains("[launcher] http://maps.google.com/maps?saddr=RV12AB", session.Printed);
            Assert.Contains("[launcher] http://www.norraria.example/central", session.Printed);
            Assert.Contains("[launcher] https://privacy.portal.example/privacy/policy?salon=norraria", session.Printed);
        }

        [Fact]
        public void Register_ChecksTheFormAndRegistersTheClientOnce()
        {
            using var session = new Session();
            var screen = session.Do("tap Norra Ria Central", "tap Register");
            // Pickers list their options with indexes ("0=Female"), which "pick n i" later uses.
            Assert.Contains("0=Female", screen);
            Assert.Contains("0=Mr", screen);

            screen = session.Do("tap Register");
            // Submitting the empty form flags three fields as required and stays on the page.
            Assert.Equal(3, Regex.Matches(screen, "This field is required").Count);

            // "type n text" fills field n. Fields 10 and 11 are a pair that must match, so
            // differing numbers raise the match message.
            screen = session.Do("type 3 Eve", "type 4 Evans", "type 10 07700900009", "type 11 07700900008", "tap Register");
            Assert.Contains("These two fields must match", screen);

            // A malformed email still blocks registration and keeps the Register page up.
            screen = session.Do("type 11 07700900009", "type 12 not-an-email", "tap Register");
            Assert.Contains("==== Register ====", screen);

            // "pick 1 0" chooses option 0 of picker 1. Success returns to the salon page, texts
            // the new client and stores them against salon 101.
            screen = session.Do("type 12 eve@example.com", "pick 1 0", "tap Register");
            Assert.Contains("==== Norra Ria Central ====", screen);
            Assert.Contains("[sms] 07700900009: ", session.Printed);
            Assert.Contains(session.Store.Clients, x => x.MobileNumber == "07700900009" && x.EmailAddress == "eve@example.com" && x.SalonId == 101);

            // Registering the same mobile number again at this salon is refused with an alert, not
            // a second record.
            session.Do("tap Register", "type 3 Eve", "type 4 Evans", "type 10 07700900009", "type 11 07700900009", "tap Register");
            Assert.Contains(session.Phone.Alerts, x => x.Contains("already registered"));

            // With the service lost the form still opens with its fields and is not disabled.
            session.Offline();
            screen = session.Do("back", "tap Register");
            Assert.Contains("<Forename>", screen);
            Assert.DoesNotContain("disabled", screen);
        }

        [Fact]
        public void Login_RejectsAWrongPinAndRemembersTheRightOne()
        {
            using var session = new Session();
            // A wrong PIN for a known number raises the "could not be found" alert and leaves the
            // login page up.
            session.Do("tap Norra Ria Central", "tap Login", "type 1 07700900001", "type 2 9999", "tap Login");
            Assert.Contains(session.Phone.Alerts, x => x.StartsWith("[alert] Error: Your details could not be found"));

            var screen = session.Do("type 2 1234", "tap Login");
            // Once logged in, the salon page shows the client's buttons, with the unread
            // notification count in the label.
            foreach (var button in new[] { "(Make Booking)", "(Your Bookings)", "(Notifications (1))", "(Logout)" })
                Assert.Contains(button, screen);

            // After a restart the salon page still shows the logged-in buttons, so the PIN was
            // stored.
            session.Restart();
            Assert.Contains("(Make Booking)", session.Do("tap Norra Ria Central"));
        }

        [Fact]
        public void PinReminder_IssuesANewPinOrSaysTheNumberIsUnknown()
        {
            using var session = new Session();
            session.Do("tap Norra Ria Central", "tap Login", "type 1 07700900001", "tap I've forgotten my PIN");
            Assert.Contains("[alert] Success: You should receive your new PIn shortly", session.Phone.Alerts);
            // The new PIN is read from the store and must be the one texted, proving the reminder
            // both saves and sends it.
            var pin = session.Store.Clients.First(x => x.ClientId == 1001).Pin;
            Assert.Contains($"[sms] 07700900001: {pin}", session.Printed);

            // An unknown number gets the same "could not be found" alert as a wrong PIN.
            session.Do("type 1 07999999999", "tap I've forgotten my PIN");
            Assert.Contains("[alert] Error: Your details could not be found, please try again", session.Phone.Alerts);

            // With the service lost the reminder reports the communication error instead.
            session.Offline();
            session.Do("tap I've forgotten my PIN");
            Assert.Contains(session.Phone.Alerts, x => x.StartsWith("[alert] Error: We are very sorry but we are unable to communicate"));
        }

        [Fact]
        public void Logout_ClearsTheStoredPin()
        {
            using var session = new Session();
            session.LogIn();
            var screen = session.Do("tap Logout");
            // Logout returns the salon page to its Login and Register buttons.
            Assert.Contains("(Login)", screen);
            Assert.Contains("(Register)", screen);

            session.Restart();
            // Still logged out after a restart, so the stored PIN was removed and not just hidden.
            Assert.Contains("(Login)", session.Do("tap Norra Ria Central"));
        }

        [Fact]
        public void ChooseAClient_AsksWhoTheBookingOrTheListIsFor()
        {
            using var session = new Session();
            // This login covers more than one client, so Make Booking first asks whom the booking
            // is for.
            session.LogIn(mobile: "07700900002", pin: "5678");
            var screen = session.Do("tap Make Booking");
            Assert.Contains("(Chloe Brown)", screen);
            Assert.Contains("==== Select Services ====", session.Do("tap Chloe Brown"));

            // Moving booking 5001 to client 1004 in the store gives that client a booking to list
            // after picking them from Your Bookings.
            session.Store.Bookings.First(x => x.BookingId == 5001).ClientId = 1004;
            screen = session.Do("back", "back", "tap Your Bookings", "tap Daniel Brown");
            Assert.Contains("Ladies Cut & Blow Dry", screen);
        }

        [Fact]
        public void MakeBooking_HoldsTheSlotAndBooksIt()
        {
            using var session = new Session();
            session.LogIn();
            // Full Head Colour alone leaves Next disabled.
            var screen = session.Do("tap Make Booking", "tap Colour", "tap Full Head Colour");
            Assert.Contains("toolbar: Next disabled", screen);
            // Gents Cut does not count as a finish for a colour, so the message shows and Next
            // stays disabled.
            screen = session.Do("tap Cut and Finish", "tap Gents Cut");
            Assert.Contains("A colour is finished with a cut or a blow dry: please choose one.", screen);
            Assert.Contains("toolbar: Next disabled", screen);
            // Tapping Gents Cut again clears it. With Blow Dry chosen, the toolbar line ends right
            // after "Next", so it is enabled.
            screen = session.Do("tap Gents Cut", "tap Blow Dry");
            Assert.Matches(@"toolbar: Next\r?\n", screen);

            // On the stylist page each service is tapped and then a stylist chosen, by name or by
            // number. The booking made below carries one stylist per service.
            screen = session.Do("tap Next", "tap Blow Dry", "tap Anna", "tap Full Head Colour", "tap 6", "tap Next");
            screen = PickFirstFreeTime(session, screen);
            Assert.Contains("Full Head Colour", screen);
            Assert.Contains("(Confirm £88.00)", screen);
            // Picking a time holds exactly one slot.
            var hold = Assert.Single(session.Store.Holds);
            // After one wait the title reads 4:5x, so the countdown has begun from five minutes
            // and is running.
            Assert.Contains("Confirm Booking: 4:5", session.Do("wait"));

            // Confirming turns the hold into a booking on the held date and releases the hold.
            screen = session.Do("tap Confirm");
            Assert.Contains("Thank you for your booking", screen);
            Assert.Empty(session.Store.Holds);
            var booking = session.Store.Bookings.Last();
            Assert.Equal(hold.Date, booking.BookingDate);
            Assert.Equal(new[] { ("Blow Dry", 11), ("Full Head Colour", 12) }, booking.BookingServices.Select(x => (x.ServiceName, x.StylistId)));

            Assert.Contains("==== Norra Ria Central ====", session.Do("tap Close"));

            // With no colour history and a skin test warning date already past, Make Booking no
            // longer offers the Colour category.
            var client = session.Store.Clients.First(x => x.ClientId == 1001);
            client.HasHadColourService = false;
            client.NextSkinTestWarning = DateTime.Today.AddDays(-1);
            Assert.DoesNotContain("Colour", session.Do("tap Make Booking"));
        }

        [Fact]
        public void MakeBooking_BackOrCancelOnConfirmLetsTheSlotGo()
        {
            using var session = new Session();
            session.LogIn();
            PickFirstFreeTime(session, session.Do(BlowDryWithAnna));
            Assert.Single(session.Store.Holds);

            // Back from the confirm page returns to the calendar and gives up the held slot.
            Assert.Contains("==== Select Date ====", session.Do("back"));
            Assert.Empty(session.Store.Holds);

            PickFirstFreeTime(session, session.Phone.Screen());
            // Cancel on the confirm page goes home and also releases the hold.
            Assert.Contains("==== Norra Ria Central ====", session.Do("tap Cancel"));
            Assert.Empty(session.Store.Holds);

            // A failed hold shows the Problem page, whose Cancel still returns to the salon.
            Assert.Contains("==== Problem! ====", PickFirstFreeTime(session, session.Do(BlowDryWithAnna), offline: true));
            Assert.Contains("==== Norra Ria Central ====", session.Do("tap Cancel"));
        }

        [Fact]
        public void MakeBooking_GoesBackToTheCalendarWhenTheCountdownRunsOut()
        {
            using var session = new Session();
            session.LogIn();
            PickFirstFreeTime(session, session.Do(BlowDryWithAnna));
            // Two seconds is shorter than one wait, so the countdown runs out during it.
            App.ConfirmationCountDownSeconds = 2;
            var screen = session.Do("wait");
            Assert.Contains("==== Select Date ====", screen);
            Assert.Empty(session.Store.Holds);

            // The first month that spans six weeks shows its last day too.
            var month = DateTime.Today.AddDays(1 - DateTime.Today.Day);
            // DayOfWeek counts Sunday as 0, which gives the number of blank cells before day 1. If
            // blanks plus days exceed 35 the month needs a sixth row; a month starting on a
            // Saturday (6) with 31 days gives 37. "tap 2" advances a month until one like that is
            // shown.
            for (; (int) month.DayOfWeek + DateTime.DaysInMonth(month.Year, month.Month) <= 35; month = month.AddMonths(1))
                screen = session.Do("tap 2");
            // The last day of that month, for example "(31)", must appear, so the sixth row is
            // drawn.
            Assert.Contains($"({DateTime.DaysInMonth(month.Year, month.Month)})", screen);
        }

        [Fact]
        public void Deposit_IsPaidOnThePaymentPageAndBookedWithTheResult()
        {
            using var session = new Session();
            session.LogIn(salon: "Norra Ria Harbour");
            // Harbour salon takes a deposit, so confirming leads to the payment page.
            var screen = PickFirstFreeTime(session, session.Do("tap Make Booking", "tap Cut and Finish", "tap Blow Dry", "tap Next", "tap Cara", "tap Next"));
            screen = session.Do("tap Confirm");
            Assert.Contains("A deposit of £5.60 is required", screen);
            // The payment address carries the amount in pence (560 for £5.60) and an order id
            // prefixed with the salon id.
            Assert.Matches(@"web: http://127\.0\.0\.1:\d+/Home/MobileAppDeposit\?salonId=102&orderId=102-\d+&amount=560", screen);

            // Reads the current countdown title so the wait below can show it changing.
            var title = Regex.Match(screen, @"Deposit: \d:\d\d").Value;
            var seconds = App.ConfirmationCountDownSeconds;
            var clock = System.Diagnostics.Stopwatch.StartNew();
            Assert.DoesNotContain(title, session.Do("wait"));
            // The static counter itself falls in real time, by at least one second and by no more
            // than the seconds that passed, plus one.
            Assert.InRange(seconds - App.ConfirmationCountDownSeconds, 1, (int)clock.Elapsed.TotalSeconds + 1);
            App.ConfirmationCountDownSeconds = 2;
            screen = session.Do("wait");
            Assert.Contains("==== Select Date ====", screen);
            Assert.Empty(session.Store.Holds);

            PickFirstFreeTime(session, screen);
            Assert.Contains("A deposit of £5.60 is required", session.Do("tap Confirm"));
            new HttpClient().PostAsync(session.Url + "/stub/deposit-outcome?pay=true", null).Result.EnsureSuccessStatusCode();
            Assert.Contains("Thank you for your booking", session.Do("web 1"));
            var booking = session.Store.Bookings.Last();
            Assert.Equal(5.60m, booking.TotalDeposit);
            Assert.StartsWith("AUTH", booking.PaymentAuthCode);
        }

        [Fact]
        public void YourBookings_OfferRebookForPastAndCancelOrRescheduleForFuture()
        {
            using var session = new Session();
            session.LogIn();
            var screen = session.Do("tap Your Bookings");
            // Past bookings offer Rebook, and future ones offer Cancel and Reschedule. Buttons are
            // numbered down the list in order.
            Assert.Matches(@"Blow Dry\s+with Ben\s+\[1\] \(Rebook\)\s+.*\s+10:00\s+Ladies Cut & Blow Dry\s+with Anna\s+\[2\] \(Cancel\)\s+\[3\] \(Reschedule\)", screen);

            // A booking later today is still to come, so it is rescheduled, not rebooked.
            var soon = DateTime.Now.AddHours(1);
            var booking = session.Store.Bookings.First(x => x.BookingId == 5001);
            booking.BookingDate = soon.Date;
            booking.BookingServices[0].BookingServiceStartTime = soon.TimeOfDay;
            // With no notice period required, a booking one hour away is still open to
            // rescheduling.
            session.Store.Salons.First(x => x.Id == 101).AllowOnlineBookingReschedulingUpToHoursBefore = 0;
            Assert.Matches(@"Ladies Cut & Blow Dry\s+with Anna\s+\[\d\] \(Reschedule\)", session.Do("back", "tap Your Bookings"));

            // With the service lost the list page still opens, and no "(loading)" marker is left
            // behind.
            session.Offline();
            screen = session.Do("back", "tap Your Bookings");
            Assert.Contains("==== Your bookings ====", screen);
            Assert.DoesNotContain("(loading)", screen);
        }

        [Fact]
        public void CancelBooking_RemovesItFromTheList()
        {
            using var session = new Session();
            session.LogIn();
            session.Do("tap Your Bookings", "tap Cancel");
            session.Offline();
            // Offline, cancelling fails and the confirm button stays as the last line. Removing
            // "\r" lets the "\n" check pass whatever line endings the screen uses.
            Assert.Contains("(Confirm cancellation)\n", session.Do("tap Confirm cancellation").Replace("\r", ""));

            session.Offline(false);
            // Back online, the booking leaves the list and is marked Cancelled in the store rather
            // than deleted.
            var screen = session.Do("tap Confirm cancellation");
            Assert.Contains("==== Your bookings ====", screen);
            Assert.DoesNotContain("Ladies Cut & Blow Dry", screen);
            Assert.Equal(BookingRecord.Cancelled, session.Store.Bookings.First(x => x.BookingId == 5001).BookingStatusId);
        }

        [Fact]
        public void RescheduleOrRebook_MovesAFutureBookingOrBooksAPastOneAgain()
        {
            using var session = new Session();
            session.LogIn();
            var screen = session.Do("tap Your Bookings", "tap Reschedule", "tap Next");
            // Rescheduling opens with the booked service already chosen, shown with 1.
            Assert.Matches(@"Ladies Cut & Blow Dry\s+1\s", screen);

            PickFirstFreeTime(session, session.Do("tap Next"));
            session.Do("tap Confirm");
            var booking = session.Store.Bookings.First(x => x.BookingId == 5001);
            // Rescheduling moves booking 5001 rather than adding one, so the count stays at two.
            // The first free time is 09:00.
            Assert.Equal(2, session.Store.Bookings.Count);
            Assert.NotEqual(DateTime.Today.AddDays(7), booking.BookingDate);
            Assert.Equal(new TimeSpan(9, 0, 0), booking.BookingServices[0].BookingServiceStartTime);

            // Rebooking a past booking adds a third booking with just its service, while the past
            // one keeps its date.
            PickFirstFreeTime(session, session.Do("tap Close", "tap Your Bookings", "tap Rebook", "tap Next", "tap Next"));
            session.Do("tap Confirm");
            Assert.Equal(3, session.Store.Bookings.Count);
            Assert.Equal(DateTime.Today.AddDays(-21), session.Store.Bookings.First(x => x.BookingId == 5002).BookingDate);
            Assert.Equal("Blow Dry", session.Store.Bookings.Last().BookingServices.Single().ServiceName);
        }

        [Fact]
        public void Notifications_CountReadAndDelete()
        {
            using var session = new Session();
            session.LogIn();
            // The app badge shows the unread count as soon as the client logs in.
            Assert.Equal(1, CrossBadge.Current.Count);
            var screen = session.Do("tap Notifications (1)");
            // The newer notification is listed above the older one.
            Assert.True(screen.IndexOf("Christmas opening") < screen.IndexOf("Welcome"));

            // Marking as read clears the badge and sets the flag in the service's store.
            session.Do("tap Mark as read");
            Assert.Equal(0, CrossBadge.Current.Count);
            Assert.True(session.Store.Notifications.First(x => x.Title == "Christmas opening").HasBeenRead);

            // Deleting marks the notification Deleted in the store. Back then shows the button
            // without a count.
            screen = session.Do("tap 1");
            Assert.DoesNotContain("Christmas opening", screen);
            Assert.True(session.Store.Notifications.First(x => x.Title == "Christmas opening").Deleted);
            Assert.Contains("(Notifications)", session.Do("back"));
        }

        [Fact]
        public void Push_RegistersTheDeviceAndRefreshesOnANotification()
        {
            using var session = new Session();
            // A push token that arrives before login is not registered until a client logs in.
            session.Do("token device-1");
            Assert.Empty(session.Store.DeviceRegistrations);
            session.LogIn();
            var registration = Assert.Single(session.Store.DeviceRegistrations);
            // Login registers the token with the client's mobile number, the platform and the app
            // id.
            Assert.Equal(("device-1", "07700900001", "Android", "norraria"), (registration.PushNotificationRegistrationId, registration.MobileNumber, registration.MobilePlatform, registration.MobileAppIdentifier));

            session.Do("tap Notifications (1)");
            session.Store.Notifications.Add(new NotificationRecord { MobileAppUserSalonNotificationId = 9100, ClientId = 1001, SalonId = 101, Title = "Late opening", Body = "Open till 9", CreatedDate = DateTime.Now });
            // "push" delivers a title, body and salon id. The app shows an alert and reloads the
            // open notification list, so a record added to the store shows up.
            var screen = session.Do("push Late opening|Open till 9|101");
            Assert.Contains("[alert] Late opening: Open till 9", session.Phone.Alerts);
            Assert.Contains("Late opening", screen);

            session.Store.Notifications.Add(new NotificationRecord { MobileAppUserSalonNotificationId = 9101, ClientId = 1001, SalonId = 101, Title = "Offer", CreatedDate = DateTime.Now });
            // "sync" recounts unread notifications for the salon: the first one, which was only
            // opened, plus the two added.
            session.Do("sync 101");
            Assert.Equal(3, CrossBadge.Current.Count);
        }

        [Fact]
        public void ServicesLibrary_ReturnsTheServiceAnswersThatNoScreenUses()
        {
            using var session = new Session();
            var service = new OnlineBookingService();
            Assert.True(service.GetRemoteAccessControl());

            // Only codes that match a salon come back, so the unknown code is dropped.
            var salon = Assert.Single(Task.Run(() => service.GetRemoteAccess(new List<string> { "NR-CENTRAL-7731", "NR-NONE" })).Result);
            Assert.Equal((101, "Norra Ria Central"), (salon.CustomerId, salon.SalonName));

            // The deposit token request returns an id and an expiry still in the future, in Unix
            // seconds.
            var deposit = Task.Run(() => service.GetPaymentSenseAccessTokenAsync(new DepositTU { SalonId = 102, Amount = 560 })).Result;
            Assert.False(string.IsNullOrEmpty(deposit.AccessToken.Id));
            Assert.True(deposit.AccessToken.ExpiresAt > DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        }
    }
}
