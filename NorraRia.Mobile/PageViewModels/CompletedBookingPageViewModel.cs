/*
 * Submits a prepared booking and shows its confirmation. The constructor stores the salon and
 * booking request, then GetCompletion records the salon for the local client and marks the request
 * with MakeBooking. It sends the request through GetConfirmationAsync on a worker thread. On the
 * main thread it replaces CreateBooking with the response and rebuilds the confirmation view when
 * the page is a CompletedPage.
 */
using System;
using Xamarin.Forms;
using Xamarin.Essentials;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.Model.TransmissionUnits;
using NorraRia.Mobile.Views.Controls;
using NorraRia.Mobile.Views.Pages;

namespace NorraRia.Mobile.PageViewModels
{
    public class CompletedBookingPageViewModel : PageViewModel
    {
        private CreateBookingTU _createBooking;
        private bool _isLoggedIn;
        private Salon _salon;
        private string _successMessage;

        public CompletedBookingPageViewModel(Salon salon, CreateBookingTU createBooking)
        {
            Title = "Thank you";
            Salon = salon;
            CreateBooking = createBooking;
            // Must run after Salon and CreateBooking are set, since it reads _salon.CustomerId and
            // CreateBooking immediately.
            GetCompletion();
        }

        public Salon Salon
        {
            get => _salon;
            set
            {
                try
                {
                    if (ReferenceEquals(value, _salon))
                        return;
                    _salon = value;
                    OnPropertyChanged(nameof(Salon));
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }

        /// <summary>
        /// Compared by value with ==, so assigning an equal string raises nothing.
        /// </summary>
        public string SuccessMessage
        {
            get => _successMessage;
            set
            {
                try
                {
                    if (value == _successMessage)
                        return;
                    _successMessage = value;
                    OnPropertyChanged(nameof(SuccessMessage));
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }

        public CreateBookingTU CreateBooking
        {
            get => _createBooking;
            set
            {
                try
                {
                    if (ReferenceEquals(value, _createBooking))
                        return;
                    _createBooking = value;
                    OnPropertyChanged(nameof(CreateBooking));
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }

        /// <summary>
        /// Raises a change only when the value actually flips.
        /// </summary>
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
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }

        /// <summary>
        /// async void and not awaited by the constructor, so construction finishes while the
        /// request is still running, with IsLoading already true.
        /// </summary>
        private async void GetCompletion()
        {

            IsLoading = true;
            App.CurrentLocalStorage.EnsureClientSalon(_salon.CustomerId);
            // This flag is set on the instance the caller passed in, so the caller's object is
            // changed too.
            CreateBooking.MakeBooking = true;
            await System.Threading.Tasks.Task.Run(async () =>
            {

                var bookingCompletion =
                   await App.ApiService.GetConfirmationAsync(
                       App.CurrentLocalStorage.MobileNumber,
                      CreateBooking);


                Device.BeginInvokeOnMainThread(() =>
                 {

                     // The response object replaces the request, so CreateBooking.BookingToConfirm
                     // below comes from the server reply.
                     CreateBooking = bookingCompletion;

                     if (Page is CompletedPage completedPage)
                     {
                         // Clearing first leaves a single confirmation view in the container after
                         // each completion.
                         completedPage.BookingToConfirm.Children.Clear();
                         completedPage.BookingToConfirm.Children.Add(new AlternativeConfirmBooking(CreateBooking.BookingToConfirm));
                     }

                     // Cleared once the confirmation is shown.
                     IsLoading = false;
                 });

                return true;

            });


        }



    }
}
