/*
 * Shows one salon's details and drives the account actions offered from that page. Setting Salon
 * copies the online-booking flag and message and derives which of buttons or the disabled message
 * is shown. The detail properties read and write the Salon directly, so Salon must be set before
 * they are read. LoginAsync tries the stored mobile number and PIN off the UI thread; on success
 * it loads notifications, which set the unread count and the app badge. The commands push other
 * page models, and the booking commands rely on the ClientLoginTU kept from that login.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.Model.TransmissionUnits;
using NorraRia.Mobile.Views.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace NorraRia.Mobile.PageViewModels
{
    public class SalonSummaryViewModel : PageViewModel
    {
        Command _bookingsPageCommand;
        Command _loginPageCommand;
        Command _privacyPolicyPageCommand;
        Command _processLogoutCommand;
        Command _processNotificationsCommand;
        Command _registerPageCommand;
        Command _selectServiceCategoryPageCommand;
        bool _disableOnlineBooking;
        bool _isLoggedIn;
        NotificationsTU _notificationsTU;
        Salon _salon;
        int _unreadNotifications;
        ClientLoginTU _clientLoginTU;
        string _onlineBookingDisabledMessage;
        public bool _showDisabledMessage;
        public bool _showButtons;

        public SalonSummaryViewModel()
        {
            Title = "Salon Summary";
            // The page stays in the loading state until LoginAsync clears it, either at its
            // stored-credentials check or after the login reply.
            IsLoading = true;
        }


        public int UnreadNotifications
        {
            get => _unreadNotifications;
            set
            {
                try
                {
                    if (value == _unreadNotifications)
                        return;
    
                    _unreadNotifications = value;
                    OnPropertyChanged(nameof(UnreadNotifications));
                    // The button text is derived from the count, so it is raised with it.
                    OnPropertyChanged(nameof(NotificationButtonText));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public ClientLoginTU ClientLoginTU
        {
            get => _clientLoginTU;
            set
            {
                try
                {
                    if (value == _clientLoginTU)
                        return;
    
                    _clientLoginTU = value;
                    OnPropertyChanged(nameof(ClientLoginTU));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        /// <summary>
        /// For example, a count of 3 gives "Notifications (3)", and 0 gives plain "Notifications".
        /// </summary>
        public string NotificationButtonText => UnreadNotifications == 0 ? "Notifications" : $"Notifications ({_unreadNotifications})";
    
        public bool IsLoggedIn
        {
            get => _isLoggedIn;
            set
            {
                try
                {
                    if (value == _isLoggedIn)
                        return;
    
                    _isLoggedIn = value;
                    OnPropertyChanged(nameof(IsLoggedIn));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

    
        public bool DisableOnlineBooking
        {
            get => _disableOnlineBooking;
            set
            {
                try
                {
                    if (value == _disableOnlineBooking)
                        return;
    
                    _disableOnlineBooking = value;
                    OnPropertyChanged(nameof(DisableOnlineBooking));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public string OnlineBookingDisabledMessage
        {
            get => _onlineBookingDisabledMessage;
            set
            {
                try
                {
                    if (value == _onlineBookingDisabledMessage)
                        return;
    
                    _onlineBookingDisabledMessage = value;
                    OnPropertyChanged(nameof(OnlineBookingDisabledMessage));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public Salon Salon
        {
            get => _salon;
            set
            {
                try
                {
                    if (value == _salon)
                        return;
    
                    _salon = value;
    
                    // DisableOnlineBooking is assigned first so that _disableOnlineBooking is
                    // current when the two lines below read it.
                    DisableOnlineBooking = _salon.DisableOnlineBooking;
                    OnlineBookingDisabledMessage = _salon.OnlineBookingDisabledMessage;
                    // The two flags are always opposite: a salon with online booking disabled
                    // hides the buttons and shows its message, and any other salon does the
                    // reverse.
                    ShowButtons = !_disableOnlineBooking;
                    ShowDisabledMessage = _disableOnlineBooking;
    
                    OnPropertyChanged(nameof(Salon));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public bool ShowDisabledMessage
        {
            get => _showDisabledMessage;
            set
            {
                try
                {
                    if (value == _showDisabledMessage)
                        return;
    
                    _showDisabledMessage = value;
                    OnPropertyChanged(nameof(ShowDisabledMessage));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public bool ShowButtons
        {
            get => _showButtons;
            set
            {
                try
                {
                    if (value == _showButtons)
                        return;
    
                    _showButtons = value;
                    OnPropertyChanged(nameof(ShowButtons));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public NotificationsTU Notifications
        {
            get => _notificationsTU;
            set
            {
                try
                {
                    if (value == _notificationsTU)
                        return;
    
                    _notificationsTU = value;
                    // Counts entries that are neither deleted nor read; a null NotificationsTU or
                    // list gives 0. For example, five entries with one deleted and two others read
                    // gives 2.
                    UnreadNotifications = _notificationsTU?.Notifications?.Count(x => !x.Deleted && !x.HasBeenRead) ?? 0;
                    OnPropertyChanged(nameof(Notifications));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public string SalonName
        {
            // These detail properties read and write the stored Salon, so Salon must be set before
            // any of them is read; setters log the failure through their catch when it is not.
            get => _salon.SalonName;
            set
            {
                try
                {
                    if (value == _salon.SalonName)
                        return;
    
                    _salon.SalonName = value;
                    OnPropertyChanged(nameof(SalonName));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public string SalonNumber
        {
            get => _salon.SalonNumber;
            set
            {
                try
                {
                    if (value == _salon.SalonNumber)
                        return;
    
                    _salon.SalonNumber = value;
                    OnPropertyChanged(nameof(SalonNumber));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public string Postcode
        {
            get => _salon.Postcode;
            set
            {
                try
                {
                    if (value == _salon.Postcode)
                        return;
    
                    _salon.Postcode = value;
                    OnPropertyChanged(nameof(Postcode));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public string Address
        {
            get => _salon.FullAddress;
            set
            {
                try
                {
                    if (value == _salon.FullAddress)
                        return;
    
                    _salon.FullAddress = value;
                    OnPropertyChanged(nameof(Address));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public string About
        {
            get => _salon.About;
            set
            {
                try
                {
                    if (value == _salon.About)
                        return;
    
                    _salon.About = value;
                    OnPropertyChanged(nameof(About));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public string EmailAddress
        {
            get => _salon.EmailAddress;
            set
            {
                try
                {
                    if (value == _salon.EmailAddress)
                        return;
    
                    _salon.EmailAddress = value;
                    OnPropertyChanged(nameof(EmailAddress));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }


        /// <summary>
        /// Read-only pass-throughs with no change notification of their own; they return the
        /// salon's value at the time of reading.
        /// </summary>
        public string SundayOpening => _salon.SundayOpeningTimes;
        public string MondayOpening => _salon.MondayOpeningTimes;
        public string TuesdayOpening => _salon.TuesdayOpeningTimes;
        public string WednesdayOpening => _salon.WednesdayOpeningTimes;
        public string ThursdayOpening => _salon.ThursdayOpeningTimes;
        public string FridayOpening => _salon.FridayOpeningTimes;
        public string SaturdayOpening => _salon.SaturdayOpeningTimes;

        public string Website
        {
            get
            {
                // A missing or empty website falls back to a Facebook page address built from the
                // salon's Facebook value. The setter still compares against the stored Website,
                // not this fallback.
                if (String.IsNullOrEmpty(_salon.Website))
                {
                    return "https://www.facebook.com/" + _salon.Facebook;
                }

                return _salon.Website;
            }
            set
            {
                try
                {
                    if (value == _salon.Website)
                        return;
    
                    _salon.Website = value;
                    OnPropertyChanged(nameof(Website));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public string Town
        {
            get => _salon.Town;
            set
            {
                try
                {
                    if (value == _salon.Town)
                        return;
    
                    _salon.Town = value;
                    OnPropertyChanged(nameof(Town));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }


        public ICommand SelectServiceCategoryPageCommand =>
            _selectServiceCategoryPageCommand ??
            (_selectServiceCategoryPageCommand = new Command(HandleSelectServiceCategoryPage));

        public ICommand BookingsPageCommand =>
            _bookingsPageCommand ??
            (_bookingsPageCommand = new Command(HandleBookingsPage));

        public ICommand LoginPageCommand =>
            _loginPageCommand ??
            (_loginPageCommand = new Command(HandleLoginPage));

        public ICommand RegisterPageCommand =>
            _registerPageCommand ??
            (_registerPageCommand = new Command(HandleRegisterPage));

        public ICommand PrivacyPolicyCommand =>
            _privacyPolicyPageCommand ??
            (_privacyPolicyPageCommand = new Command(HandlePrivacyPolicy));

        public ICommand ProcessLogoutCommand =>
            _processLogoutCommand ??
            (_processLogoutCommand = new Command(HandleProcessLogout));

        public ICommand ProcessNotificationsCommand =>
            _processNotificationsCommand ??
            (_processNotificationsCommand = new Command(HandleProcessNotifications));


        public async void Login()
        {
            // Pushes the login page for this salon, the same page that LoginPageCommand opens.
            await ViewModelNavigation.PushAsync(new LoginViewModel(Salon));
        }
        /// <summary>
        /// Returns at once: the server login runs in a task that is not awaited, and its results
        /// arrive later on the main thread.
        /// </summary>
        public void LoginAsync()
        {
            if (IsLoggedIn) return;

            IsLoading = true;

            // Holds the stored PIN and client id for this salon, read from local storage by
            // CustomerId.
            var clientSalon = App.CurrentLocalStorage.EnsureClientSalon(Salon.CustomerId);

            // With no stored mobile number or PIN, no server call is made and the page shows as
            // logged out.
            if (string.IsNullOrEmpty(App.CurrentLocalStorage.MobileNumber) || string.IsNullOrEmpty(clientSalon.Pin))
            {
                this.IsLoading = false;
                this.IsLoggedIn = false;
                return;
            }

            Task.Run(async () =>
            {
                // Runs on the thread pool. The results are applied inside BeginInvokeOnMainThread
                // because they drive bindings.
                var loginResult = await App.ApiService.LoginAsync(App.CurrentLocalStorage.MobileNumber, clientSalon.Pin, clientSalon.SalonClientId , Salon.CustomerId);
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        // The raw reply, null included, is kept; the bookings and booking commands
                        // read its client ids.
                        ClientLoginTU = loginResult;

                        // Only Success counts as logged in; a null result counts as logged out.
                        IsLoggedIn = loginResult?.Status == ClientLoginTU.ClientLoginStatus.Success;
                        IsLoading = false;

                        // Notifications are loaded only after a successful login.
                        if (IsLoggedIn)
                        {
                            LoadNotificationsAsync();
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
                });

                return true;
            });
        }


        /// <summary>
        /// The whole load runs inside Task.Run, so blocking on Result and Wait holds a worker
        /// thread, not the UI.
        /// </summary>
        public async void LoadNotificationsAsync()
        {
            try
            {
                await Task.Run(() =>
                {
                    try
                    {
                        // The order matters: fetch from the server, store in the local database,
                        // then count the unread entries from the database, so the count reflects
                        // what the database holds after the merge.
                        var notificationsTU = App.ApiService.GetNotificationsAsync(App.CurrentLocalStorage.MobileNumber, this.Salon.CustomerId).Result;
                        App.Database.EnsureNotificationsAsync(this.Salon.CustomerId, notificationsTU).Wait();
                        this.UnreadNotifications = App.Database.CountNotReadNotificationsAsync(this.Salon.CustomerId).Result;

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            _ = Plugin.Badge.CrossBadge.Current;
    
                            // A zero count clears the app badge; any other count is shown on it.
                            if (this.UnreadNotifications == 0)
                            {
                                Plugin.Badge.CrossBadge.Current.ClearBadge();
                            }
                            else
                            {
                                Plugin.Badge.CrossBadge.Current.SetBadge(this.UnreadNotifications);
                            }
                        });
                    }
                    catch (Exception e)
                    {
                        // A failure in any step is logged, and the count and badge keep their
                        // previous values.
                        Console.WriteLine(e);
                    }
                    return true;
                });
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Opens the privacy policy outside the app through Launcher, passing the app's
        /// online-booking identifier as the salon query value.
        /// </summary>
        private static async void HandlePrivacyPolicy(object obj)
        {
            await Launcher.OpenAsync(new Uri($"https://privacy.portal.example/privacy/policy?salon={App.CustomSettings.OnlinebookingIdentifier}"));
        }

        private async void HandleProcessNotifications()
        {
            await ViewModelNavigation.PushAsync(new NotificationsViewModel(Salon));
        }

        async void HandleLoginPage()
        {
            await ViewModelNavigation.PushAsync(new LoginViewModel(Salon));
        }

        async void HandleBookingsPage()
        {
            // Needs a ClientLoginTU from a login. When it lists associated clients, a client
            // picker comes first; otherwise the bookings page opens for the logged-in client.
            if (_clientLoginTU.AssociatedClients != null && _clientLoginTU.AssociatedClients.Any())
            {
                await ViewModelNavigation.PushAsync(new SelectClientViewModel(Salon, ClientLoginTU, SelectClientViewModel.PageType.Bookings));
            }
            else
            {
                await ViewModelNavigation.PushAsync(new BookingsViewModel(Salon, ClientLoginTU.ClientId));
            }
        }

        async void HandleSelectServiceCategoryPage()
        {
            // Same choice as the bookings command: associated clients get the client picker in
            // booking mode, and otherwise service selection starts for the logged-in client.
            if (_clientLoginTU.AssociatedClients != null && _clientLoginTU.AssociatedClients.Any())
            {
                await ViewModelNavigation.PushAsync(new SelectClientViewModel(Salon, ClientLoginTU, SelectClientViewModel.PageType.MakeBooking));
            }
            else
            {
                await ViewModelNavigation.PushAsync(new SelectServicePageViewModel(Salon, _clientLoginTU.ClientId, null, false, false));
            }
        }

        void HandleProcessLogout()
        {
            // Clearing the stored PIN means the next LoginAsync stops at the empty PIN check. The
            // client's login, unread count and badge go with it.
            App.CurrentLocalStorage.ClearPinForClientSalon(this.Salon.CustomerId);
            IsLoggedIn = false;
            ClientLoginTU = null;
            UnreadNotifications = 0;
            Plugin.Badge.CrossBadge.Current.ClearBadge();
        }

        async void HandleRegisterPage()
        {
            // Registration opens for this salon; its page model starts loading the salon's
            // registration form as soon as it is built.
            await ViewModelNavigation.PushAsync(new RegisterPageViewModel(Salon));
        }
    }
}
