/*
 * Sets up the app at launch and holds state shared across it. The constructor registers the online
 * booking service in an Autofac container, loads or creates the LocalStorage kept as JSON in
 * secure storage, then builds the first page from the salon list the service returns. Static
 * fields carry salon settings, pricing flags, the confirmation countdown and a lazily created
 * notification database. Notifications fetched from the service are merged into that database, and
 * the app badge is set from the unread count. The constructor's order matters: ApiService and
 * SalonIdentifier must be set before local storage and CreateMainPage use them.
 */
using Autofac;
using Newtonsoft.Json;
using Plugin.Badge;
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Classes.Navigation;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.Model.TransmissionUnits;
using NorraRia.Mobile.PageViewModels;
using NorraRia.Mobile.Services.Classes;
using NorraRia.Mobile.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace NorraRia.Mobile
{
    public partial class App : Application
    {
        public static Timer CountDownTimer;
        /// <summary>
        /// Seconds left on the confirmation countdown; StopCountDownTimer sets it back to zero.
        /// </summary>
        public static int ConfirmationCountDownSeconds;
        // indicates the position of the SalonSummmaryPage inside the navigation stack
        public static int SalonSummaryPagePosition;
        public static int PendingBookingId;
        /// <summary>
        /// Taken from CustomSettings at startup; used to create a fresh LocalStorage and to request
        /// the salon list.
        /// </summary>
        public static string SalonIdentifier;
        public static bool ShowPrices;
        public static bool ForceOnlineBookingDeposits;
        public static int PreviousCompletedBookingCount;
        public static IContainer Container;
        public static CustomSettings CustomSettings;
        public static List<Salon> Salons;

        /// <summary>
        /// Backing field for Database, created on first access.
        /// </summary>
        private static NotificationDatabase database;

        public App()
        {
            // Any exception here is only written to the console, so if a step before
            // CreateMainPage fails, MainPage is never assigned.
            try
            {
                var builder = new ContainerBuilder();
                builder.RegisterType<OnlineBookingService>().As<IOnlineBookingService>().SingleInstance();
                Container = builder.Build();

                CustomSettings = DependencyService.Get<CustomSettings>();
                ApiService = Container.Resolve<IOnlineBookingService>();
                SalonIdentifier = CustomSettings.OnlinebookingIdentifier;
                // GetLocalStorage returns null when no "data" entry exists or reading fails; a new
                // LocalStorage for this salon is then saved and read back.
                CurrentLocalStorage = GetLocalStorage() ?? SaveLocalStorage(new LocalStorage(SalonIdentifier));
                // The cleaned object is saved at once so the cleaned state is what later reads
                // get.
                CurrentLocalStorage.Clean();
                SaveLocalStorage(CurrentLocalStorage);

                // InitializeComponent runs before MainPage is assigned, so resources from the XAML
                // are loaded before any page is built.
                InitializeComponent();

                MainPage = CreateMainPage();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Only allow one instance of a LocalStorage object created by the App class. This will allow us to
        /// load it and store it via the App class.
        /// </summary>
        public static LocalStorage CurrentLocalStorage { get; set; }

        public static IOnlineBookingService ApiService { get; set; }

        public static NotificationDatabase Database
        {
            get
            {
                if (database == null)
                {
                    // Stored as Notifications.db3 in the local application data folder.
                    database = new NotificationDatabase(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Notifications.db3"));
                }

                return database;
            }
        }

        public static void StopCountDownTimer()
        {
            // If no timer was ever created, only the seconds are reset.
            CountDownTimer?.Stop();
            ConfirmationCountDownSeconds = 0;
        }

        /// <summary>
        /// Being async void, callers cannot await this, so the badge may update after the caller
        /// has moved on.
        /// </summary>
        public static async void ResetBadgeIcon(int customerId)
        {
            int badgeCount = await Database.CountNotReadNotificationsAsync(customerId);
            // An unread count of zero clears the badge rather than setting it to zero.
            if (badgeCount != 0)
            {
                CrossBadge.Current.SetBadge(badgeCount);
            }
            else
            {
                CrossBadge.Current.ClearBadge();
            }
        }

        public static void SetShowPrices(bool showPrices)
        {
            ShowPrices = showPrices;
        }

        public static void SetForceOnlineBookingDeposits(bool forceOnlineBookingDeposits)
        {
            ForceOnlineBookingDeposits = forceOnlineBookingDeposits;
        }

        public static void SetPreviousCompletedBookingCount(int previousCompletedBookingCount)
        {
            PreviousCompletedBookingCount = previousCompletedBookingCount;
        }

        public static void RefreshNotifications(int customerId)
        {
            // Runs on the main thread. It fetches by the stored mobile number and the customer id,
            // merges the result into the database, then sets the badge the same way ResetBadgeIcon
            // does.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    NotificationsTU notificationsTU = await ApiService.GetNotificationsAsync(CurrentLocalStorage.MobileNumber, customerId);
                    await Database.EnsureNotificationsAsync(customerId, notificationsTU);

                    int badgeCount = await Database.CountNotReadNotificationsAsync(customerId);
                    if (badgeCount != 0)
                    {
                        CrossBadge.Current.SetBadge(badgeCount);
                    }
                    else
                    {
                        CrossBadge.Current.ClearBadge();
                    }
                }
                catch (Exception ex)
                {
                    // On failure the badge is left as it was.
                    Console.WriteLine(ex);
                }
            });
        }

        public void NotificationReceived(NotificationInfo notification)
        {
            try
            {
                // UI thread needs to be invoked because API calls are executed on the current calling thread,
                // and render changes need to be called on the main thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        await MainPage.DisplayAlert(notification.Title, notification.Message, "Ok");
                        // For a customer id of 0 only the alert is shown; nothing is fetched and
                        // no message is sent.
                        if(notification.CustomerId.Equals(0)) { return; }
                        NotificationsTU notificationsTU = await ApiService.GetNotificationsAsync(CurrentLocalStorage.MobileNumber, notification.CustomerId);
                        await Database.EnsureNotificationsAsync(notification.CustomerId, notificationsTU);

                        // Sent with null arguments; subscribers to "ProcessNotificationReceived"
                        // learn that the database now holds the new notifications.
                        MessagingCenter.Send<App, string[]>(this, "ProcessNotificationReceived", null);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        public static void PushRegistration(string token)
        {
            // Sets the token on the in-memory LocalStorage; this method does not call
            // SaveLocalStorage.
            CurrentLocalStorage.SetPushNotificationRegistrationId(token);
        }

        /// <summary>
        /// Extracts local storage object and sets CurrentLocalStorage with instantiated object
        /// There should only be one instance of the local storage object, and this is the method that assigns it.
        /// </summary>
        public static LocalStorage GetLocalStorage()
        {
            try
            {
                // Result blocks the calling thread until the secure storage read completes.
                string data = SecureStorage.GetAsync("data").Result;
                if (data == null)
                {
                    return null;
                }

                // Each successful read replaces CurrentLocalStorage with a newly deserialized
                // object.
                CurrentLocalStorage = JsonConvert.DeserializeObject<LocalStorage>(data);
                return CurrentLocalStorage;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

            return null;
        }

        /// <summary>
        /// Writes local storage object to secure storage and sets CurrentLocalStorage with instantiated object
        /// There should only be one instance of the local storage object, and this is the method that assigns it.
        /// </summary>
        public static LocalStorage SaveLocalStorage(LocalStorage localStorage)
        {
            try
            {
                // Wait blocks until the write completes. The value is then read back, so
                // CurrentLocalStorage becomes the deserialized copy, not the object passed in.
                // Callers should use the return value, which is null if the write or the read
                // fails.
                SecureStorage.SetAsync("data", JsonConvert.SerializeObject(localStorage)).Wait();
                CurrentLocalStorage = GetLocalStorage();
                return CurrentLocalStorage;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

            return null;
        }

        private static Page CreateMainPage()
        {
            try
            {
                Salons = ApiService.GetSalons(SalonIdentifier);

                // With more than one salon a selection page comes first, so the summary page sits
                // at position 1. For example, with three salons the position is 1. With one salon,
                // or none, the summary page is the root at position 0, and FirstOrDefault gives
                // null when the list is empty.
                if (Salons.Count > 1)
                {
                    SalonSummaryPagePosition = 1;
                    return new NavigationFrame(new SalonSelectionViewModel() { Salons = Salons }).Root;
                }

                SalonSummaryPagePosition = 0;
                return new NavigationFrame(new SalonSummaryViewModel() { Salon = Salons.FirstOrDefault() }).Root;
            }
            catch (Exception ex)
            {
                // Any failure, including the service call throwing, ends in the fallback page
                // below.
                Console.WriteLine(ex.ToString());
            }

            // Without the salons the app can't go on, so it says why.
            return new ContentPage
            {
                Content = new Label { Text = "We are very sorry but we are unable to communicate with the booking service. Please contact the salon directly" }
            };
        }

        /// <summary>
        /// The lifecycle hooks are empty; startup work happens in the constructor.
        /// </summary>
        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
