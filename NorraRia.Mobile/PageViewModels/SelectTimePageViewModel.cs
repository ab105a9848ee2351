/*
 * Backs the page that lists the free start times of one chosen day and moves to booking
 * confirmation once a time is picked. The constructor finds the day's slots in the CreateBookingTU
 * by date, turns each "hours:minutes" start into an AlternativeCalendarTime, places them in a
 * four-column grid and subscribes to each time's PropertyChanged. When a CalendarTime raises
 * SelectedTime, the handler writes the chosen start into CreateBooking and pushes a
 * ConfirmBookingPageViewModel with the same salon, services, stylists and booking object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.Model.TransmissionUnits;
using NorraRia.Mobile.Views.Controls;
using Xamarin.Forms;

namespace NorraRia.Mobile.PageViewModels
{
    public class SelectTimePageViewModel : PageViewModel
    {
        private BookingTU _existingBooking;
        private bool _isLoaded;
        private bool _isLoggedIn;
        private Salon _salon;
        private DateTime _selectedDate;
        private List<ServiceViewModel> _selectedServices;
        private List<ServiceCategoryViewModel> _serviceCategories;
        private bool _showPrices;
        private List<StylistDetailViewModel> _stylists;
        /// <summary>
        /// Shared with the confirmation page: the chosen start time is written into this same
        /// object before it is passed on.
        /// </summary>
        private CreateBookingTU _createBooking;
        private List<AlternativeCalendarTime> _calendarTimeViews;

        public SelectTimePageViewModel(Salon salon, List<ServiceViewModel> selectedServices,
            List<StylistDetailViewModel> stylists, DateTime selectedDate, CreateBookingTU createBooking)
        {
            Title = "Select Time";
            Salon = salon;
            SelectedServices = selectedServices;
            Stylists = stylists;
            SelectedDate = selectedDate;
            CreateBooking = createBooking;

            // Matches the slot day whose Date string equals SelectedDate formatted as year, month,
            // day with no separators; this lookup sits outside the try, so a null createBooking or
            // DailyBookingSlots throws from the constructor, and no match leaves the time list
            // empty.
            var dailyBookingSlot =
                CreateBooking.DailyBookingSlots.FirstOrDefault(x => x.Date.Equals(SelectedDate.ToString("yyyyMMdd")));

            _calendarTimeViews = new List<AlternativeCalendarTime>();

            // row starts at 0 but is incremented before the first item is placed, so times begin
            // on grid row 1.
            var row = 0;
            var itemCount = 0;

            try
            {
                if (dailyBookingSlot != null)
                {
                    foreach (var bookingSlot in dailyBookingSlot.BookingSlots)
                    {
                        // Starts without a colon are skipped, so they take no grid cell and do not
                        // advance the column count.
                        if (!bookingSlot.StartDateTime.Contains(":"))
                        {
                            continue;
                        }

                        // Parts [0] and [1] are read as hours and minutes, e.g. parts 9 and 30
                        // give 9 * 60 + 30 = 570 minutes; any further parts are ignored.
                        var splitValue = bookingSlot.StartDateTime.Split(':');

                        var alternativeCalendarTime =
                            new AlternativeCalendarTime(
                                new CalendarTime(TimeSpan.FromMinutes(StringExtension.ParseInt(splitValue[0]) * 60 +
                                                                      StringExtension.ParseInt(splitValue[1]))));

                        // Wraps every fourth item: with six times, the first four fill row 1,
                        // columns 0 to 3, and the next two go to row 2, columns 0 and 1.
                        if (itemCount % 4 == 0)
                        {
                            itemCount = 0;
                            row++;
                        }

                        _calendarTimeViews.Add(alternativeCalendarTime);

                        // Subscribes to the inner CalendarTime, not the view, so
                        // CalendarTimeOnPropertyChanged receives a CalendarTime as sender.
                        alternativeCalendarTime.CalendarTime.PropertyChanged += CalendarTimeOnPropertyChanged;
                        alternativeCalendarTime.SetValue(Grid.ColumnProperty, itemCount);
                        alternativeCalendarTime.SetValue(Grid.RowProperty, row);
                        itemCount++;
                    }
                }
            }
            catch (Exception e)
            {
                // An exception part way through keeps the times already added and leaves the rest
                // out; the constructor still finishes.
                Console.WriteLine(e);
            }

            // Loading is cleared whether or not the slot parsing succeeded, since the catch above
            // swallows its exceptions.
            IsLoading = false;
        }

        public CreateBookingTU CreateBooking
        {
            get => _createBooking;
            set
            {
                try
                {
                    if (value == _createBooking)
                    {
                        return;
                    }

                    _createBooking = value;
                    OnPropertyChanged(nameof(CreateBooking));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        public bool IsLoggedIn
        {
            get => _isLoggedIn;
            set
            {
                try
                {
                    if (value == _isLoggedIn)
                    {
                        return;
                    }

                    _isLoggedIn = value;
                    OnPropertyChanged(nameof(IsLoggedIn));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        public List<ServiceViewModel> SelectedServices
        {
            get => _selectedServices;
            set
            {
                try
                {
                    if (value == _selectedServices)
                    {
                        return;
                    }

                    _selectedServices = value;
                    OnPropertyChanged(nameof(SelectedServices));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        private DateTime LastDateOfCalendar
        {
            get
            {
                var lastDay = _selectedDate.EndOfMonth();
                // DayOfWeek runs from Sunday (0) to Saturday (6), so this moves forward to the
                // Saturday of that week; a Wednesday gains 3 days and a Saturday stays as it is.
                return lastDay.AddDays(6 - (int) lastDay.DayOfWeek);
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
                    {
                        return;
                    }

                    _selectedDate = value;
                    OnPropertyChanged(nameof(SelectedDate));
                    // SelectedDateAsString is derived from the same field, so its binding must be
                    // told to refresh too.
                    OnPropertyChanged(nameof(SelectedDateAsString));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        /// <summary>
        /// Formatted with the current culture's long date pattern.
        /// </summary>
        public string SelectedDateAsString => _selectedDate.ToLongDateString();

        public bool ShowPrices
        {
            get => _showPrices;
            set
            {
                try
                {
                    if (value == _showPrices)
                    {
                        return;
                    }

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
                    {
                        return;
                    }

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
                    {
                        return;
                    }

                    _existingBooking = value;
                    OnPropertyChanged(nameof(ExistingBooking));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        public List<AlternativeCalendarTime> CalendarTimeViews
        {
            get => _calendarTimeViews;
            set
            {
                try
                {
                    if (value == _calendarTimeViews)
                    {
                        return;
                    }

                    _calendarTimeViews = value;
                    OnPropertyChanged(nameof(CalendarTimeViews));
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
                    {
                        return;
                    }

                    _stylists = value;
                    OnPropertyChanged(nameof(Stylists));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        public List<ServiceCategoryViewModel> ServiceCategories
        {
            get => _serviceCategories;
            set
            {
                try
                {
                    if (value == _serviceCategories)
                    {
                        return;
                    }

                    _serviceCategories = value;
                    OnPropertyChanged(nameof(ServiceCategories));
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
                    {
                        return;
                    }

                    _salon = value;
                    OnPropertyChanged(nameof(Salon));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }


        private void CalendarTimeOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every other property name is ignored; only a SelectedTime notification sets the
            // start and navigates.
            if (!e.PropertyName.Equals("SelectedTime"))
            {
                return;
            }

            // The cast holds because this handler is attached only to CalendarTime instances in
            // the constructor.
            var calendarTime = (CalendarTime) sender;

            // Adds the slot's offset to SelectedDate as it stands: a date at 00:00 plus 570
            // minutes gives 09:30 that day, while a time of day already on SelectedDate would be
            // added to.
            CreateBooking.SelectedStartDateTime = SelectedDate.AddMinutes(calendarTime.Time.TotalMinutes);

            // Runs on every SelectedTime notification, so each one pushes another confirmation
            // page.
            HandleConfirmBookingPage();
        }

        async void HandleConfirmBookingPage()
        {
            // async void, so CalendarTimeOnPropertyChanged returns before the push completes; the
            // fourth argument passed is the current time, while the chosen start travels inside
            // CreateBooking.
            await ViewModelNavigation.PushAsync(new ConfirmBookingPageViewModel(Salon, SelectedServices, Stylists,
                DateTime.Now, CreateBooking));
        }
    }
}
