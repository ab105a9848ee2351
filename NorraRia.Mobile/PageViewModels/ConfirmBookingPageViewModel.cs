/*
 * Drives the booking confirmation step. On creation it asks the booking service to hold the chosen
 * slot as a pending booking, then shows either the returned booking or a problem message on the
 * ConfirmPage. A successful hold starts a five-minute countdown kept in App-wide state
 * (App.CountDownTimer and App.ConfirmationCountDownSeconds), and DepositPageViewModel continues
 * that same countdown. When the countdown reaches zero the user is sent back to date selection.
 * Confirming either hands the same CreateBookingTU to the deposit page, when DepositRequired says
 * so, or marks it for booking and moves to the completed page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.Model.TransmissionUnits;
using NorraRia.Mobile.Views.Controls;
using NorraRia.Mobile.Views.Pages;
using Xamarin.Forms;

namespace NorraRia.Mobile.PageViewModels
{
    public class ConfirmBookingPageViewModel : PageViewModel
    {
        private List<BookingServiceTU> _bookingServicesToConfirm;
        private Command _confirmBookingCommand;
        private CreateBookingTU _createBooking;
        private BookingTU _existingBooking;
        private bool _isLoaded;
        private bool _isLoggedIn;
        private Salon _salon;
        private DateTime _selectedDate;
        private List<ServiceViewModel> _selectedServices;
        private bool _showPrices;
        private List<StylistDetailViewModel> _stylists;

        private System.Windows.Input.ICommand _returnToMainPageCommand;
        public System.Windows.Input.ICommand ReturnToMainPageCommand
        {
            // Cancel resends the request with both booking flags cleared, and the stack is then
            // popped back to the main page.
            get { return _returnToMainPageCommand ?? (_returnToMainPageCommand = new Command(x =>
            {
                Cancel();
                ViewModelNavigation.PopToMainPage();
            })); }
        }

        public ConfirmBookingPageViewModel(Salon salon, List<ServiceViewModel> selectedServices,
            List<StylistDetailViewModel> stylists, DateTime selectedDate, CreateBookingTU createBooking)
        {
            Title = "Confirm Booking";
            Salon = salon;
            SelectedServices = selectedServices;
            Stylists = stylists;
            // A start time already chosen in createBooking wins; selectedDate is used only when
            // that is null.
            SelectedDate = createBooking.SelectedStartDateTime ?? selectedDate;
            CreateBooking = createBooking;
            
            // Every property is assigned before GetConfirmation starts the service request. The
            // call is not awaited, so the constructor returns while the request is still running.
            GetConfirmation();
        }

        public CreateBookingTU CreateBooking
        {
            get => _createBooking;
            set
            {
                try
                {
                    if (value == _createBooking)
                        return;

                    _createBooking = value;
                    OnPropertyChanged(nameof(CreateBooking));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        /// <summary>
        /// While seconds remain, the title is the page title, a colon and RemainingTime. At zero or
        /// below it is the bare Title. OnTimedEvent re-raises this each tick.
        /// </summary>
        public string CountDownPageTitle => App.ConfirmationCountDownSeconds > 0
            ? Title + ": " + RemainingTime
            : Title ?? "";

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
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        public string RemainingTime => TimeSpan.FromSeconds(App.ConfirmationCountDownSeconds).OutputRemainTime();

        public List<ServiceViewModel> SelectedServices
        {
            get => _selectedServices;
            set
            {
                try
                {
                    // Lists compare by reference here, so assigning the same instance again after
                    // editing its contents raises no notification. The catch logs anything thrown
                    // while notifying, so it does not escape the setter.
                    if (value == _selectedServices)
                        return;

                    _selectedServices = value;
                    OnPropertyChanged(nameof(SelectedServices));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        /// <summary>
        /// Extends the end of the selected month to the following Saturday by adding 6 minus
        /// DayOfWeek days, with Sunday counting as 0. A month ending on a Wednesday (3) gains 3
        /// days; one ending on a Saturday gains 0.
        /// </summary>
        private DateTime LastDateOfCalendar
        {
            get
            {
                var endOfMonth = _selectedDate.EndOfMonth();
                return endOfMonth.AddDays(6 - (int) endOfMonth.DayOfWeek);
            }
        }

        public DateTime SelectedDate
        {
            get => _selectedDate;
            set
            {
                try
                {
                    if (value == _selectedDate)
                        return;

                    _selectedDate = value;
                    OnPropertyChanged(nameof(SelectedDate));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        public bool ShowPrices
        {
            get => _showPrices;
            set
            {
                try
                {
                    if (value == _showPrices)
                        return;

                    _showPrices = value;
                    OnPropertyChanged(nameof(ShowPrices));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        public bool IsLoaded
        {
            get => _isLoaded;
            set
            {
                try
                {
                    if (value == _isLoaded)
                        return;

                    _isLoaded = value;
                    OnPropertyChanged(nameof(IsLoaded));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        public BookingTU ExistingBooking
        {
            get => _existingBooking;
            set
            {
                try
                {
                    if (value == _existingBooking)
                        return;

                    _existingBooking = value;
                    OnPropertyChanged(nameof(ExistingBooking));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        public List<StylistDetailViewModel> Stylists
        {
            get => _stylists;
            set
            {
                try
                {
                    if (value == _stylists)
                        return;

                    _stylists = value;
                    OnPropertyChanged(nameof(Stylists));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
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
                    OnPropertyChanged(nameof(Salon));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        /// <summary>
        /// Wraps the App-wide timer rather than a field, so this page and the deposit page see the
        /// same instance. Assigning here swaps App.CountDownTimer but attaches no Elapsed handler.
        /// </summary>
        public System.Timers.Timer CountDownTimer
        {
            get => App.CountDownTimer;
            set
            {
                try
                {
                    if (value == App.CountDownTimer)
                        return;

                    App.CountDownTimer = value;
                    OnPropertyChanged(nameof(CountDownTimer));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        public List<BookingServiceTU> BookingServicesToConfirm
        {
            get => _bookingServicesToConfirm;
            set
            {
                try
                {
                    if (value == _bookingServicesToConfirm)
                        return;

                    _bookingServicesToConfirm = value;
                    OnPropertyChanged(nameof(BookingServicesToConfirm));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        /// <summary>
        /// Button label built from the prices of the services in the returned booking. With prices
        /// 25 and 17.5 it reads "Confirm £42.50", since the N format gives two decimals and group
        /// separators in the current culture. Until a booking comes back it is just "Confirm".
        /// GetConfirmation re-raises it after replacing CreateBooking.
        /// </summary>
        public string TotalPrice
        {
            get { return CreateBooking?.BookingToConfirm != null && CreateBooking.BookingToConfirm.BookingServices != null ? string.Format("Confirm £{0:N}", CreateBooking.BookingToConfirm.BookingServices.Sum(x => x.Price)) : "Confirm"; }
            
        }

        public System.Windows.Input.ICommand ConfirmBookingCommand
        {
            get { return _confirmBookingCommand ?? (_confirmBookingCommand = new Command(HandleConfirmBooking)); }
        }

        /// <summary>
        /// Checks run in order and the first that decides wins. A reschedule never pays, and
        /// neither does a salon with deposits off or a deposit of zero or less. After those,
        /// App.ForceOnlineBookingDeposits demands a deposit whatever the salon's policy. Example:
        /// deposits on, amount 10, not forced, policy FirstTimeBooking and two completed bookings
        /// gives false. An unknown policy value throws ArgumentOutOfRangeException.
        /// </summary>
        public bool DepositRequired
        {
            get
            {
                if (CreateBooking.Reschedule)
                    return false;

                if (!Salon.EnableOnlineBookingDeposits)
                    return false;

                if (CreateBooking.DepositAmount <= 0M)
                    return false;

                if (App.ForceOnlineBookingDeposits)
                    return true;

                switch (Salon.WhoShouldPayDeposits)
                {
                    case Salon.OnlineBookingDepositsWhoShouldPay.NoOne:
                        return false;
                    case Salon.OnlineBookingDepositsWhoShouldPay.Everyone:
                        return true;
                    case Salon.OnlineBookingDepositsWhoShouldPay.FirstTimeBooking:
                        return App.PreviousCompletedBookingCount <= 0;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        
        /// <summary>
        /// Each call builds a new one-second timer and sets the counter to 300, so the hold lasts
        /// 300 ticks, or five minutes. Starting it is left to StartTimer.
        /// </summary>
        private void ResetTimer()
        {
            App.CountDownTimer = new System.Timers.Timer(1000);
            App.CountDownTimer.Elapsed += OnTimedEvent;
            App.ConfirmationCountDownSeconds = 300;
        }

        private void StartTimer()
        {
            ResetTimer();
            if (App.CountDownTimer != null) App.CountDownTimer.Start();
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the navigation
        /// is posted to the main thread. The counter drops before the check, so from 300 the 300th
        /// tick reaches 0, stops the timer and leaves the page.
        /// </summary>
        private void OnTimedEvent(object sender, System.Timers.ElapsedEventArgs e)
        {
            App.ConfirmationCountDownSeconds--;
            OnPropertyChanged(nameof(CountDownPageTitle));
            OnPropertyChanged(nameof(RemainingTime));
            if (App.ConfirmationCountDownSeconds != 0) return;
            App.StopCountDownTimer();
            ReturnToDateSelectionPage();
        }

        private void ReturnToDateSelectionPage()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ViewModelNavigation.PopToDateSelectionPage(CreateBooking.PendingBookingId);
            });
        }

        /// <summary>
        /// When a deposit is due the timer keeps running for the deposit page to take over.
        /// Otherwise the timer stops, and the request switches from the pending state that
        /// GetConfirmation set to MakeBooking before the completed page receives it.
        /// </summary>
        private async void HandleConfirmBooking()
        {
            if (DepositRequired)
            {
                await ViewModelNavigation.PushAsync(new DepositPageViewModel(Salon, CreateBooking));
                return;
            }

            App.StopCountDownTimer();
            CreateBooking.MakeBooking = true;
            CreateBooking.MakePendingBooking = false;
            await ViewModelNavigation.PushAsync(new CompletedBookingPageViewModel(Salon, CreateBooking));
        }

        private async void GetConfirmation()
        {
            IsLoading = true;
            IsLoaded = false;

            // The request runs on a background task. Its reply is applied on the main thread
            // because it replaces bound properties and edits the page's views.
            await System.Threading.Tasks.Task.Run(async () =>
            {
                CreateBooking.MakePendingBooking = true;

                // A request that fails, or brings back nothing, leaves no booking to confirm, which
                // the page reports as a problem below.
                CreateBookingTU confirmationResult = null;
                try
                {
                    confirmationResult = await App.ApiService.GetConfirmationAsync(App.CurrentLocalStorage.MobileNumber,
                        CreateBooking);
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Substituting an empty CreateBookingTU keeps CreateBooking non-null for
                    // CalculateDeposits and the later pages.
                    CreateBooking = confirmationResult ?? new CreateBookingTU();
                    // CalculateDeposits receives the services picked earlier, SelectedServices.
                    // TotalPrice is re-raised because it reads the CreateBooking just replaced.
                    CreateBooking.CalculateDeposits(SelectedServices);

                    OnPropertyChanged(nameof(TotalPrice));
                    // The cast yields null while no page is attached. The view edits are then
                    // skipped, but the timer and the stored ids below are still set.
                    var page = (ConfirmPage) Page;

                    if (CreateBooking.BookingToConfirm != null)
                    {
                        // The countdown starts only once a booking to confirm has come back. Its
                        // PendingBookingId is stored App-wide and given to
                        // RemoveTimeSelectorFromStack.
                        StartTimer();

                        App.PendingBookingId = CreateBooking.PendingBookingId;
                        ViewModelNavigation.RemoveTimeSelectorFromStack(CreateBooking.PendingBookingId);

                        // The reply's BookingId is copied onto the nested booking before an
                        // AlternativeConfirmBooking view of it replaces whatever the container
                        // held.
                        CreateBooking.BookingToConfirm.BookingId = CreateBooking.BookingId;
                        BookingServicesToConfirm = CreateBooking.BookingToConfirm.BookingServices;

                        page?.BookingToConfirm?.Children.Clear();
                        page?.BookingToConfirm?.Children.Add(new AlternativeConfirmBooking(
                            CreateBooking.BookingToConfirm));
                    }
                    else if (page != null)
                    {
                        // With no booking returned, the confirm button is hidden and the page text
                        // sends the user back to date selection.
                        page.BookingToConfirm.Children.Clear();
                        page.ConfirmBtn.IsVisible = false;

                        page.Title = "Problem!";
                        page.Message.Text = "Unfortunately, we encounter a problem. This maybe due to your choosen slot is no longer available."
                            + System.Environment.NewLine + System.Environment.NewLine + "Please return to the date selection page and try again";
                    }

                    IsLoading = false;
                    IsLoaded = true;
                });
                return true;
            });
        }

        /// <summary>
        /// Posted to the main thread because it calls Page.ForceLayout and changes bound flags.
        /// Both flags are cleared before GetAvailableAppointmentsAsync receives the request. Its
        /// result is discarded, a failure is only logged, and loading ends either way.
        /// </summary>
        private void Cancel()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                IsLoading = true;
                IsLoaded = false;
                Page.ForceLayout();
                CreateBooking.MakeBooking = false;
                CreateBooking.MakePendingBooking = false;
                try
                {
                    await App.ApiService.GetAvailableAppointmentsAsync(App.CurrentLocalStorage.MobileNumber, CreateBooking);
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
                IsLoading = false;
                IsLoaded = true;
            });
        }
    }
}
