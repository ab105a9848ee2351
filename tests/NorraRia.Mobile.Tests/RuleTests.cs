/*
 * Exercises the model classes directly, without the phone or the booking service: deposit sums,
 * follow-on id parsing, opening hours, calendar cells, the notification store and local storage.
 * Most tests build their input in memory. The notification store and the local storage tests work
 * on files in fresh temp folders, and the local storage test also redirects the app data folder
 * through an environment variable for its run.
 */
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.Model.TransmissionUnits;
using Xunit;

namespace NorraRia.Mobile.Tests
{
    /// <summary>
    /// The rules that the jobs rest on, through the first commit's own classes.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Builds a service view model with only its deposit settings filled in and no stylists,
        /// which is all CalculateDeposits reads in this test.
        /// </summary>
        private static ServiceViewModel Service(int id, bool deposits, int wholePounds, int percentage) =>
            new ServiceViewModel(new ServiceTU
            {
                ServiceId = id,
                Stylists = new List<StylistServiceInformationTU>(),
                EnableOnlineBookingDesposit = deposits,
                OnlineBookingDepositWholePounds = wholePounds,
                OnlineBookingDepositPercentage = percentage
            }, true, new List<StylistDetailViewModel>());

        [Fact]
        public void Deposits_ArePerServiceCappedAtThePriceAndTakenOnlyWhenPaid()
        {
            var booking = new CreateBookingTU
            {
                BookingToConfirm = new BookingTU
                {
                    BookingServices = new List<BookingServiceTU>
                    {
                        new BookingServiceTU { ServiceId = 1, Price = 10 },
                        new BookingServiceTU { ServiceId = 2, Price = 40 },
                        new BookingServiceTU { ServiceId = 3, Price = 30 },
                        new BookingServiceTU { ServiceId = 4, Price = 20, Deposit = 7 }
                    }
                }
            };
            // Service 1 asks £15 against a £10 price, so it is capped at 10. Service 2 has no
            // whole pounds, so 25% of 40 gives 10. Service 3 has deposits off, giving 0. Service 4
            // has no view model and keeps its 7. Together these total 27.
            booking.CalculateDeposits(new List<ServiceViewModel> { Service(1, true, 15, 50), Service(2, true, 0, 25), Service(3, false, 5, 0) });

            Assert.Equal(new[] { 10m, 10m, 0m, 7m }, booking.BookingToConfirm.BookingServices.Select(x => x.Deposit));
            Assert.Equal(27m, booking.DepositAmount);

            // An amount alone is not a paid deposit. A nonzero status code fails the check; status
            // 0 with an auth code passes.
            booking.PaymentSenseDeposit = booking.DepositAmount;
            booking.PaymentSenseStatusCode = 5;
            Assert.False(booking.HasPaymentSenseDeposit);
            booking.PaymentSenseStatusCode = 0;
            booking.PaymentSenseAuthCode = "AUTH1";
            Assert.True(booking.HasPaymentSenseDeposit);
        }

        [Fact]
        public void FollowOnServiceIds_DropWhatIsNoId()
        {
            // Zero, non-numbers and negatives are dropped from the list, and an unset value yields
            // an empty array.
            Assert.Equal(new[] { 4, 9 }, new ServiceTU { FollowOnServiceIds = "4,0,x,9" }.FollowOnServiceIdsAsArray);
            Assert.Equal(new[] { 7 }, new ServiceTU { FollowOnServiceIds = "7" }.FollowOnServiceIdsAsArray);
            Assert.Empty(new ServiceTU { FollowOnServiceIds = "-3" }.FollowOnServiceIdsAsArray);
            Assert.Empty(new ServiceTU().FollowOnServiceIdsAsArray);
        }

        [Fact]
        public void OpeningTime_IsClosedWhereTheDayIsMissingOrOpensAsItCloses()
        {
            // DayOfWeek 1 is Monday. Tuesday opens as it closes, and Sunday has no entry.
            var salon = new Salon
            {
                OpeningTimeList = new OpeningTimeListVM
                {
                    OpeningTimes = new List<OpeningTimeVM>
                    {
                        new OpeningTimeVM { DayOfWeek = 1, Open = new TimeSpan(9, 0, 0), Close = new TimeSpan(17, 30, 0) },
                        new OpeningTimeVM { DayOfWeek = 2, Open = new TimeSpan(9, 0, 0), Close = new TimeSpan(9, 0, 0) }
                    }
                }
            };
            Assert.Equal("09:00 - 17:30", salon.GetOpeningTime(DayOfWeek.Monday));
            Assert.Equal("Closed", salon.GetOpeningTime(DayOfWeek.Tuesday));
            Assert.Equal("Closed", salon.GetOpeningTime(DayOfWeek.Sunday));
            // A salon with no opening time list reports Closed instead of failing.
            Assert.Equal("Closed", new Salon().GetOpeningTime(DayOfWeek.Monday));
        }

        [Fact]
        public void CalendarDay_TakesItsDateFromItsCellAndShowsOnlyTheSelectedMonth()
        {
            // The grid starts on 29 November. Cell (3, 2) is 2 weeks and 3 days later, 17 days on,
            // which lands on 16 December.
            var start = new DateTime(2026, 11, 29);
            var selected = new DateTime(2026, 12, 1);
            var inMonth = new CalendarDay(start, selected, 3, 2);
            // Cell (0, 0) is 29 November, outside the selected month, so it is hidden.
            var before = new CalendarDay(start, selected, 0, 0);
            Assert.Equal(new DateTime(2026, 12, 16), inMonth.Date);
            Assert.Equal("16", inMonth.Text);

            inMonth.ProcessVisibility();
            before.ProcessVisibility();
            Assert.True(inMonth.IsVisible);
            Assert.False(before.IsVisible);

            var signals = new List<string>();
            inMonth.PropertyChanged += (sender, e) => signals.Add(e.PropertyName);
            // Before the Update call the command raises no SelectedDate change.
            inMonth.SelectDateCommand.Execute(null);
            Assert.DoesNotContain("SelectedDate", signals);
            // After Update with true the cell is hidden, and the command then does signal
            // SelectedDate.
            inMonth.Update(start, selected, true);
            Assert.False(inMonth.IsVisible);
            inMonth.SelectDateCommand.Execute(null);
            Assert.Contains("SelectedDate", signals);
        }

        [Fact]
        public void NotificationStore_KeepsLocalFlagsAndSoftDeletes()
        {
            // A fresh temp folder makes the store start empty on every run.
            var path = Path.Combine(Directory.CreateTempSubdirectory("norraria").FullName, "Notifications.db3");
            var database = new NotificationDatabase(path);
            var cloud = new NotificationsTU
            {
                Notifications = new List<NotificationTU>
                {
                    new NotificationTU { MobileAppUserSalonNotificationId = 1, Title = "Read" , HasBeenRead = true },
                    new NotificationTU { MobileAppUserSalonNotificationId = 2, Title = "Unread" },
                    new NotificationTU { MobileAppUserSalonNotificationId = 3, Title = "Gone", Deleted = true }
                }
            };
            // Of the three notifications only one is unread and not deleted, so salon 101 counts
            // one and salon 102 counts none.
            database.EnsureNotificationsAsync(101, cloud).Wait();
            Assert.Equal(1, database.CountNotReadNotificationsAsync(101).Result);
            Assert.Equal(0, database.CountNotReadNotificationsAsync(102).Result);

            var unread = database.GetNotificationByMobileAppUserSalonNotificationIdAsync(2).Result;
            database.DeleteNotificationAsync(unread).Wait();
            // Syncing the same list again keeps the local deletion, so the unread count stays at
            // zero.
            database.EnsureNotificationsAsync(101, cloud).Wait();
            Assert.Equal(0, database.CountNotReadNotificationsAsync(101).Result);
            Assert.Equal(new[] { "Read" }, database.ListNotificationsAsync(101, false).Result.Select(x => x.Title));
            // The false flag leaves deleted notifications out and the true flag keeps them, so the
            // lists hold one and three.
            Assert.Equal(3, database.ListNotificationsAsync(101, true).Result.Count);
        }

        [Fact]
        public void LocalStorage_RoundTripsThroughSecureStorage()
        {
            var folder = Directory.CreateTempSubdirectory("norraria").FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            try
            {
                App.SaveLocalStorage(new LocalStorage("norraria"));
                App.CurrentLocalStorage.SetPinForClientSalon(new ClientLoginTU { SalonId = 101, ClientId = 1001, MobileNumber = "07700900001", Pin = "1234" });
                App.CurrentLocalStorage.SetPushNotificationRegistrationId("device-1");

                // Reading back from storage returns the number, the push id and the salon's PIN,
                // client and logged-in state that were saved.
                var stored = App.GetLocalStorage();
                var clientSalon = stored.EnsureClientSalon(101);
                Assert.Equal(("07700900001", "device-1", "1234", 1001, true), (stored.MobileNumber, stored.PushNotificationRegistrationId, clientSalon.Pin, clientSalon.SalonClientId, clientSalon.LoggedIn));

                // Clean logs the salon out in this copy. Unsetting the PIN is then checked through
                // a fresh read, so it reached storage.
                stored.Clean();
                Assert.False(clientSalon.LoggedIn);
                stored.UnsetPinForClientSalon(new ClientLoginTU { SalonId = 101 });
                Assert.Null(App.GetLocalStorage().EnsureClientSalon(101).Pin);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
