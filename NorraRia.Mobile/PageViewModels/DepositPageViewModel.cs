/*
 * Shows the deposit payment step. It builds the payment page URL from the salon, an order id and
 * the deposit in hundredths, and keeps the App-wide countdown running from the seconds left. When
 * HandleDepositPaid reports a payment, it records the result on the shared CreateBookingTU and
 * moves to the completed booking page. Running out of time instead returns to date selection.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.Model.TransmissionUnits;
using Xamarin.Forms;

namespace NorraRia.Mobile.PageViewModels
{
    public class DepositPageViewModel : PageViewModel
    {
        private bool _isWorking;
        private DepositTU _deposit;
        private readonly CreateBookingTU _createBooking;
        private Salon _salon;

        public Func<string, Task<string>> EvaluateJavascript { get; set; }
        public string Url { get; }

        public DepositPageViewModel(Salon salon, CreateBookingTU createBooking)
        {
            Title = "Deposit";
            // Salon is set first because the order id and URL below read Salon.CustomerId.
            Salon = salon;
            
            IsLoading = true;
            
            _createBooking = createBooking;
            // Reschedules use the existing BookingId and new bookings the PendingBookingId, each
            // prefixed by the salon's CustomerId. For example, customer 12 with pending booking
            // 345 gives "12-345".
            _createBooking.OrderId = createBooking.Reschedule ? $"{Salon.CustomerId}-{createBooking.BookingId}" : $"{Salon.CustomerId}-{createBooking.PendingBookingId}";

            // The amount is sent in hundredths and truncated by the int cast: 12.50 becomes 1250,
            // and 12.345 becomes 1234.
            Url = $"https://api2.bookingservice.example/Home/MobileAppDeposit?salonId={Salon.CustomerId}&orderId={_createBooking.OrderId}&amount={(int)(_createBooking.DepositAmount * 100)}".WithApiUrl();

            // The countdown goes on from the seconds left; a new timer drops the earlier page's handler.
            App.CountDownTimer?.Stop();
            App.CountDownTimer = new System.Timers.Timer(1000);
            App.CountDownTimer.Elapsed += OnTimedEvent;
            App.CountDownTimer.Start();

            IsLoading = false;
        }

        public bool IsWorking
        {
            get => _isWorking;
            set
            {
                try
                {
                    if (value == _isWorking)
                        return;

                    _isWorking = value;
                    OnPropertyChanged(nameof(IsWorking));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }
        
        public DepositTU Deposit
        {
            get => _deposit;
            set
            {
                try
                {
                    if (value == _deposit)
                        return;

                    _deposit = value;
                    OnPropertyChanged(nameof(Deposit));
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

        public string RemainingTime => TimeSpan.FromSeconds(App.ConfirmationCountDownSeconds).OutputRemainTime();

        public string CountDownPageTitle => App.ConfirmationCountDownSeconds > 0
            ? Title + ": " + RemainingTime
            : Title ?? "";

        public string DepositMessage => $"A deposit of £{_createBooking.DepositAmount:N} is required";

        public void GlobalCallback(string obj)
        {
            
        }

        public void LocalCallback(string obj)
        {

        }

        /// <summary>
        /// Counts down the shared counter as the confirmation page does. Elapsed arrives on a
        /// thread-pool thread, hence the main-thread post in ReturnToDateSelectionPage.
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
                ViewModelNavigation.PopToDateSelectionPage(_createBooking.PendingBookingId);
            });
        }

        /// <summary>
        /// Works on the main thread. A payload that deserialises to null does nothing and leaves
        /// the countdown running. Otherwise the auth and status codes are stored, the timer stops,
        /// and the request switches to MakeBooking with PaymentSenseDeposit set to the deposit
        /// amount before the completed page receives it.
        /// </summary>
        public void HandleDepositPaid(string data)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var result = JsonConvert.DeserializeObject<DepositSuccess>(data);

                if (result == null)
                    return;

                _createBooking.PaymentSenseAuthCode = result.AuthCode;
                _createBooking.PaymentSenseStatusCode = result.StatusCode;

                App.StopCountDownTimer();

                _createBooking.MakeBooking = true;
                _createBooking.PaymentSenseDeposit = _createBooking.DepositAmount;
                _createBooking.MakePendingBooking = false;

                await ViewModelNavigation.PushAsync(new CompletedBookingPageViewModel(Salon, _createBooking));
            });
        }
    }

    /// <summary>
    /// Shape of the JSON given to HandleDepositPaid; Json.NET fills StatusCode and AuthCode by
    /// property name.
    /// </summary>
    public class DepositSuccess
    {
        public int StatusCode { get; set; }
        public string AuthCode { get; set; }
    }
}
