/*
 * Holds the salon, client id and booking for a cancellation page and sends the cancel request when
 * the confirm command executes. CancelBookingAsync calls the API on a worker thread with the
 * stored mobile number, ClientId, Salon.CustomerId and the booking's BookingId, then pops back to
 * the bookings page on the main thread.
 */
using System;
using System.Windows.Input;

using Xamarin.Essentials;
using Xamarin.Forms;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.Model.TransmissionUnits;

namespace NorraRia.Mobile.PageViewModels
{
    public class CancelBookingViewModel : PageViewModel
    {
        private BookingViewModel _bookingViewModel;
        
        private int _clientId;
        private Command _confirmCancelBookingCommand;
        private Salon _salon;




        public CancelBookingViewModel(Salon salon, int clientId, BookingViewModel bookingViewModel)
        {

            Title = "Cancel Booking";
            Salon = salon;
            ClientId = clientId;
            BookingViewModel = bookingViewModel;
            // Set explicitly so the page starts idle until the command runs.
            IsLoading = false;

        }

        /// <summary>
        /// Created on first read and reused afterward, so every binding gets the same command
        /// instance, which calls CancelBookingAsync on each execution.
        /// </summary>
        public ICommand ConfirmCancelBookingCommand =>
            _confirmCancelBookingCommand ?? (_confirmCancelBookingCommand = new Command(CancelBookingAsync));

        public int ClientId
        {
            get => _clientId;
            set
            {
                if (_clientId.Equals(value))
                    return;
                _clientId = value;
                OnPropertyChanged(nameof(ClientId));

            }
        }


        /// <summary>
        /// Compared by reference; unlike the bookings list view model, setting the salon here
        /// starts no request.
        /// </summary>
        public Salon Salon
        {
            get => _salon;
            set
            {
                try
                {
                    {
                        if (ReferenceEquals(value, _salon))
                            return;
                        _salon = value;
                        OnPropertyChanged(nameof(Salon));
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }

        /// <summary>
        /// Assigning a different booking raises BookingViewModel and then calls RaiseAllProperties.
        /// </summary>
        public BookingViewModel BookingViewModel
        {
            get => _bookingViewModel;
            set
            {

                try
                {
                    if (ReferenceEquals(value, _bookingViewModel))
                        return;
                    _bookingViewModel = value;
                    OnPropertyChanged(nameof(BookingViewModel));
                    RaiseAllProperties();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }

        /// <summary>
        /// async void so it can serve as the command's action; IsLoading is set before the request
        /// and cleared on the main thread after navigation, or in the catch when the request
        /// throws.
        /// </summary>
        public async void CancelBookingAsync()
        {
            IsLoading = true;
            // If the API call throws, the navigation below never runs and the page stays open for
            // another try.
            try
            {
                await System.Threading.Tasks.Task.Run(async () =>
                {
                    await App.ApiService.CancelBookingAsync(
                        App.CurrentLocalStorage.MobileNumber,
                        ClientId,
                        Salon.CustomerId,
                        BookingViewModel.BookingId);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            // A navigation failure is only logged; IsLoading is still cleared
                            // below.
                            ViewModelNavigation.PopToBookingsPage(true);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex);
                        }

                        IsLoading = false;
                    });

                    return true;

                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                IsLoading = false;
            }
        }

        

    }
}
