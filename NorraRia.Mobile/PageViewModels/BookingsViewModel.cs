/*
 * Loads a client's bookings for one salon and turns each into a view model that the page binds to.
 * Assigning a non-null Salon starts LoadBookingsAsync, which fetches on a worker thread and then
 * writes the salon's cancellation and rescheduling rules and the mapped bookings on the main
 * thread. Each mapped booking is watched for changes to its BookingAction. That change pushes
 * either a reschedule flow or a cancel page, passing the same salon and client id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.Model.TransmissionUnits;

namespace NorraRia.Mobile.PageViewModels
{
    public class BookingsViewModel : PageViewModel
    {

        /// <summary>
        /// Filled from the fetched response in LoadBookingsAsync; the hour limits beside these
        /// flags come from the same response.
        /// </summary>
        private bool _allowOnlineBookingCancellation;
        private int _allowOnlineBookingCancellationUpToHoursBefore;
        private bool _allowOnlineBookingRescheduling;
        private int _allowOnlineBookingReschedulingUpToHoursBefore;
        private List<BookingViewModel> _bookings;
        private int _clientId;
        private Salon _salon;

        public BookingsViewModel(Salon salon, int clientId)
        {
            Title = "Bookings";
            // Setting Salon starts the load, which reads ClientId, so the client is set first.
            _clientId = clientId;
            Salon = salon;
        }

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

        public bool AllowOnlineBookingCancellation
        {
            get => _allowOnlineBookingCancellation;
            set
            {
                if (_allowOnlineBookingCancellation.Equals(value))
                    return;
                _allowOnlineBookingCancellation = value;
                OnPropertyChanged(nameof(AllowOnlineBookingCancellation));

            }
        }

        public int AllowOnlineBookingCancellationUpToHoursBefore
        {
            get => _allowOnlineBookingCancellationUpToHoursBefore;
            set
            {
                if (_allowOnlineBookingCancellationUpToHoursBefore.Equals(value))
                    return;
                _allowOnlineBookingCancellationUpToHoursBefore = value;
                OnPropertyChanged(nameof(AllowOnlineBookingCancellationUpToHoursBefore));

            }
        }

        public bool AllowOnlineBookingRescheduling
        {
            get => _allowOnlineBookingRescheduling;
            set
            {
                if (_allowOnlineBookingRescheduling.Equals(value))
                    return;
                _allowOnlineBookingRescheduling = value;
                OnPropertyChanged(nameof(AllowOnlineBookingRescheduling));

            }
        }

        public int AllowOnlineBookingReschedulingUpToHoursBefore
        {
            get => _allowOnlineBookingReschedulingUpToHoursBefore;
            set
            {
                if (_allowOnlineBookingReschedulingUpToHoursBefore.Equals(value))
                    return;
                _allowOnlineBookingReschedulingUpToHoursBefore = value;
                OnPropertyChanged(nameof(AllowOnlineBookingReschedulingUpToHoursBefore));
            }
        }

        /// <summary>
        /// Compared by reference, so assigning the same instance does not reload, while an equal
        /// but different instance does. A null salon is stored and raised but starts no load and
        /// leaves the current Bookings in place.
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
                        if (_salon != null)
                            LoadBookingsAsync();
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
        /// Replacing the list raises Bookings and then calls RaiseAllProperties; a List raises no
        /// item notifications, so a new list has to be assigned for the change to be raised.
        /// </summary>
        public List<BookingViewModel> Bookings
        {
            get => _bookings;
            set
            {

                try
                {
                    if (ReferenceEquals(value, _bookings))
                        return;


                    _bookings = value;

                    OnPropertyChanged(nameof(Bookings));
                    RaiseAllProperties();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }

        /// <summary>
        /// async void, so callers cannot await it and failures show only on the console and through
        /// IsLoading. The fetch sends the stored mobile number, ClientId and Salon.CustomerId; an
        /// exception from it propagates out of the awaited Task.Run into the outer catch, which
        /// clears IsLoading.
        /// </summary>
        public async void LoadBookingsAsync()
        {

            IsLoading = true;


            try
            {
                await Task.Run(async () =>
                {

                    var fetchedBookings = await App.ApiService.GetBookingsAsync(App.CurrentLocalStorage.MobileNumber, ClientId, Salon.CustomerId);

                    // Property setters raise change notifications, so the results are written on
                    // the main thread rather than the worker thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {

                            AllowOnlineBookingCancellation = fetchedBookings.AllowOnlineBookingCancellation;
                            AllowOnlineBookingCancellationUpToHoursBefore = fetchedBookings.AllowOnlineBookingCancellationUpToHoursBefore;
                            AllowOnlineBookingRescheduling = fetchedBookings.AllowOnlineBookingRescheduling;
                            AllowOnlineBookingReschedulingUpToHoursBefore = fetchedBookings.AllowOnlineBookingReschedulingUpToHoursBefore;
                            // The Select(Build) method group resolves to the instance overload for
                            // BookingTU, which also subscribes to each new booking's events.
                            Bookings = fetchedBookings.Bookings
                                .Select(Build).ToList();

                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex);
                        }

                        // Cleared here even when mapping failed, so the busy indicator stops once
                        // a response has arrived.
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


        /// <summary>
        /// Copies the booking fields and maps its services through the static overload; subscribing
        /// here is what lets a change to BookingAction on any listed booking trigger navigation.
        /// </summary>
        private BookingViewModel Build(BookingTU bookingTU)
        {
            var build = new BookingViewModel
            {
                BookingDate = bookingTU.BookingDate,
                ClientId = bookingTU.ClientId,
                BookingId = bookingTU.BookingId,
                BookingStatusId = bookingTU.BookingStatusId,
                BookingServices = bookingTU.BookingServices.Select(Build).ToList()
            };

            build.PropertyChanged += BookingViewModelOnPropertyChanged;

            return build;
        }

        /// <summary>
        /// Ignores every change except BookingAction on a BookingViewModel. For RescheduleOrRebook,
        /// the new page gets a BookingTU that carries only the BookingId, then !IsFutureBooking and
        /// IsFutureBooking as two flags: a past booking passes true, false and a future one false,
        /// true.
        /// </summary>
        private async void BookingViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is BookingViewModel booking) || !e.PropertyName.Equals(nameof(BookingViewModel.BookingAction)))
                return;

            switch (booking.BookingAction)
            {
                case BookingViewModel.Action.RescheduleOrRebook:
                    await ViewModelNavigation.PushAsync(new SelectServicePageViewModel(Salon, _clientId,
                        new BookingTU
                        {
                            BookingId = booking.BookingId
                        },
                        !booking.IsFutureBooking,booking.IsFutureBooking
                        ));
                    break;
                case BookingViewModel.Action.Cancel:
                    await ViewModelNavigation.PushAsync(new CancelBookingViewModel(Salon, _clientId, booking));
                    break;
                // Unset needs no navigation; any value outside the three listed actions throws.
                case BookingViewModel.Action.Unset:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// One-to-one field copy of a service with no event subscription, unlike the booking
        /// overload.
        /// </summary>
        private static BookingServiceViewModel Build(BookingServiceTU bookingServiceTU)
        {
            return new BookingServiceViewModel
            {

                StylistName = bookingServiceTU.StylistName,
                ServiceName = bookingServiceTU.ServiceName,
                BookingServiceStartTime = bookingServiceTU.BookingServiceStartTime,
                BookingServiceId = bookingServiceTU.BookingServiceId,
                Price = bookingServiceTU.Price,
                ProcessTime = bookingServiceTU.ProcessTime,
                ServiceDuration = bookingServiceTU.ServiceDuration,
                ServiceId = bookingServiceTU.ServiceId,
                StylistId = bookingServiceTU.StylistId
            };
        }

    }
}
