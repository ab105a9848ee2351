/*
 * Shows one month as a grid of 42 reusable day cells, asks the server which days of that month
 * have free appointments, and opens the time selection page when a day is picked. Every month
 * change goes through GetAvailableAppointments. That method snaps SelectedDate to the 1st, which
 * recomputes StartOfCalendar, then updates and re-adds the same cells and builds a CreateBookingTU
 * request from the client, salon, services and booking flags. On the main thread it then replaces
 * that request with the server's reply and marks the matching days selectable. IsLoading gates the
 * Previous and Next buttons and the cell visibility while a load runs, and Page must be a
 * DateSelectorPage for any load.
 */
using Autofac;
using NorraRia.Mobile.Core;
using NorraRia.Mobile.Core.Converters;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.Model.TransmissionUnits;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using NorraRia.Mobile.Views.Controls;
using NorraRia.Mobile.Views.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace NorraRia.Mobile.PageViewModels
{
    public class SelectDatePageViewModel : PageViewModel
    {
        /// <summary>
        /// Fixed at construction, these flags are written into every availability request and
        /// written again onto the server's reply before it reaches the time page.
        /// </summary>
        private readonly bool _rebooking;
        private readonly bool _rescheduling;
        /// <summary>
        /// The 42 day cells built once in the constructor, in column-major order, so all six rows
        /// of column 0 come first.
        /// </summary>
        private List<CalendarDayControl> _calendarDayViews;
        private int _clientId;
        private CreateBookingTU _createBooking;
        private DateTime _endOfCalendar;
        private BookingTU _existingBooking;
        private bool _hasHadColourService;
        private bool _isLoggedIn;
        private bool _showDays;
        private string _monthAndYear;
        private Salon _salon;
        private DateTime _selectedDate;
        private List<ServiceViewModel> _selectedServices;
        private List<ServiceCategoryViewModel> _serviceCategories;
        private DateTime _startOfCalendar;

        private List<StylistDetailViewModel> _stylists;

        public SelectDatePageViewModel(Salon salon, int clientId, List<ServiceViewModel> selectedServices,
            List<StylistDetailViewModel> stylists, BookingTU existingBooking, bool rebooking, bool rescheduling)
        {
            Title = "Select Date";
            Salon = salon;
            // The field already starts false, so this returns early in the setter and never
            // reaches its cast of Page.
            ShowDays = false;
            ClientId = clientId;
            SelectedServices = selectedServices;
            Stylists = stylists;
            // Must run before the cell loop below, because the SelectedDate setter derives
            // StartOfCalendar, which every CalendarDay is created with.
            SelectedDate = DateTimeExtensions.StartOfMonth(DateTime.Today);
            ExistingBooking = existingBooking;
            _rebooking = rebooking;
            _rescheduling = rescheduling;


            _calendarDayViews = new List<CalendarDayControl>();

            // This builds a fixed 7 by 6 grid of 42 cells, with columns as weekdays and rows as
            // weeks, enough for a month that spans six weeks. The same controls are reused for
            // every month and are only updated, never recreated.
            for (int col = 0; col < 7; col++)
            {
                for (int row = 0; row < 6; row++)
                {
                    _calendarDayViews.Add(new CalendarDayControl(new CalendarDay(StartOfCalendar, SelectedDate, col,
                        row)));
                }
            }

            foreach (var calendarDayView in CalendarDayViews)
            {
                // A picked day is reported through its CalendarDay's PropertyChanged, which opens
                // the time page. Each cell's own Column and Row place it in the grid.
                calendarDayView.CalendarDay.PropertyChanged += CalendarDayOnPropertyChanged;
                Grid.SetColumn(calendarDayView, calendarDayView.CalendarDay.Column);
                Grid.SetRow(calendarDayView, calendarDayView.CalendarDay.Row);
            }
        }

        /// <summary>
        /// Every SelectedDate assignment in this class is a 1st of a month, so for the current
        /// month this is false and moving back stops there. If today is the 10th, the 1st of this
        /// month gives false and the 1st of next month gives true. Both buttons are off while
        /// loading.
        /// </summary>
        public bool PreviousEnabled => _selectedDate > DateTime.Today && !IsLoading;

        public bool NextEnabled => !IsLoading;

        public List<CalendarDayControl> CalendarDayViews
        {
            get => _calendarDayViews;
            set
            {
                try
                {
                    if (value == _calendarDayViews)
                    {
                        return;
                    }
                    _calendarDayViews = value;
                    OnPropertyChanged();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }


        public string MonthAndYear
        {
            get => _monthAndYear;
            set
            {
                try
                {
                    if (value == _monthAndYear)
                    {
                        return;
                    }
                    _monthAndYear = value;
                    OnPropertyChanged();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }


        public bool ShowDays
        {
            get => _showDays;

            set
            {
                try
                {
                    if (value == _showDays)
                    {
                        return;
                    }
                    _showDays = value;
                    // The cast runs after the field has changed. If Page is not a
                    // DateSelectorPage, the exception is caught and logged and no change
                    // notification is raised.
                    var page = (DateSelectorPage) Page;
                    if (_showDays)
                    {
                        if (page.DaysGrid.Children.Count.Equals(0))
                        {
                            // LoadDates sets ShowDays back to false through this same setter,
                            // which hides the grid. After this call the property therefore reads
                            // false, and the grid becomes visible again only at the end of
                            // GetAvailableAppointments' main-thread work.
                            LoadDates();
                        }
                    }
                    else
                    {
                        page.DaysGrid.IsVisible = false;
                    }

                    OnPropertyChanged();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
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
                    if (value == _createBooking)
                    {
                        return;
                    }
                    _createBooking = value;
                    OnPropertyChanged();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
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
                    OnPropertyChanged();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public int ClientId
        {
            get => _clientId;
            set
            {
                try
                {
                    if (value == _clientId)
                    {
                        return;
                    }
                    _clientId = value;
                    OnPropertyChanged();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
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
                    OnPropertyChanged();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public bool HasHadColourService
        {
            get => _hasHadColourService;
            set
            {
                try
                {
                    if (value == _hasHadColourService)
                    {
                        return;
                    }
                    _hasHadColourService = value;
                    OnPropertyChanged();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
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
                    // The backing field is set directly, so MonthAndYear's own setter is skipped
                    // and its change is raised by hand below.
                    _monthAndYear = _selectedDate.ToString("MMMM yyyy");
                    // Starts the grid on the Sunday on or before the 1st, because DayOfWeek counts
                    // Sunday as 0. For a 1st that falls on a Wednesday (3), the calendar starts
                    // three days earlier. The offset is taken from SelectedDate itself, so it
                    // lines up with the 1st only because SelectedDate is always set to a 1st.
                    StartOfCalendar = _selectedDate.StartOfMonth().AddDays(-(int) _selectedDate.DayOfWeek);
                    EndOfCalendar = _selectedDate.EndOfMonth().AddDays((int) _selectedDate.DayOfWeek);
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(MonthAndYear));
                    // Both button states read _selectedDate, so they are raised with it.
                    OnPropertyChanged(nameof(NextEnabled));
                    OnPropertyChanged(nameof(PreviousEnabled));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public DateTime StartOfCalendar
        {
            get => _startOfCalendar;
            set
            {
                try
                {
                    if (value == _startOfCalendar)
                    {
                        return;
                    }
                    _startOfCalendar = value;
                    OnPropertyChanged();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public DateTime EndOfCalendar
        {
            get => _endOfCalendar;
            set
            {
                try
                {
                    if (value == _endOfCalendar)
                    {
                        return;
                    }
                    _endOfCalendar = value;
                    OnPropertyChanged();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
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
                    OnPropertyChanged();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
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
                    OnPropertyChanged();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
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
                    OnPropertyChanged();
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
                    {
                        return;
                    }
                    _salon = value;
                    OnPropertyChanged();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        /// <summary>
        /// Public fields that GetAvailableAppointments copies into each new request.
        /// SetPendingBookingId resets the two flags.
        /// </summary>
        public bool MakeBooking;
        public bool MakePendingBooking;
        public int PendingBookingId;

        /// <summary>
        /// Reloads the month already shown, since SelectedDate already holds its 1st.
        /// </summary>
        public void RefreshAvailableAppointments()
        {
            GetAvailableAppointments(_selectedDate);
        }

        /// <summary>
        /// Detaches each selected service's StylistPropertyChanged handler from every stylist info
        /// of that service. SelectedServices must be non-null here, or the foreach throws.
        /// </summary>
        public void ClearStylistPropertyChange()
        {
            foreach (var service in _selectedServices)
            {
                foreach (var info in service.StylistInformationViewModels)
                {
                    info.PropertyChanged -= service.StylistPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Hides the days, marks loading and loads the shown month. GetAvailableAppointments
        /// assigns a new CreateBooking synchronously, before queuing its server call. The lines
        /// after the null check overwrite that request's pending booking id with
        /// App.PendingBookingId and clear its pending flag.
        /// </summary>
        public void LoadDates()
        {
            ShowDays = false;
            IsLoading = true;
            UpdateCalendarDays(_selectedDate);

            if (CreateBooking == null)
            {
                return;
            }

            CreateBooking.PendingBookingId = App.PendingBookingId;
            CreateBooking.MakePendingBooking = false;
        }

        public void UpdateCalendarDays(DateTime date)
        {
            GetAvailableAppointments(date);
        }

        /// <summary>
        /// Moves back one month. For example, the 1st of March minus one month is the 1st of
        /// February, which GetAvailableAppointments keeps as the shown month.
        /// </summary>
        public void PreviousClicked(object sender, EventArgs e)
        {
            UpdateCalendarDays(SelectedDate.AddMonths(-1));
        }

        public void NextClicked(object sender, EventArgs e)
        {
            UpdateCalendarDays(SelectedDate.AddMonths(1));
        }

        /// <summary>
        /// Stores the id and clears both booking flags. These values only take effect when
        /// GetAvailableAppointments next builds CreateBooking.
        /// </summary>
        public void SetPendingBookingId(int pendingBookingId)
        {
            PendingBookingId = pendingBookingId;
            MakeBooking = false;
            MakePendingBooking = false;
        }

        /// <summary>
        /// Only a change to a CalendarDay's property named SelectedDate counts as a pick. The day
        /// opened is that CalendarDay's Date.
        /// </summary>
        private void CalendarDayOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!e.PropertyName.Equals("SelectedDate"))
            {
                return;
            }
            var selectedDay = (CalendarDay) sender;
            HandleSelectTimePage(selectedDay.Date);
        }


        /// <summary>
        /// Passes the current CreateBooking, which after a successful load is the server's reply.
        /// Because this is async void, a failing push is not reported back to the property-change
        /// handler.
        /// </summary>
        private async void HandleSelectTimePage(DateTime selectedDate)
        {
            await ViewModelNavigation.PushAsync(
                new SelectTimePageViewModel(
                    Salon,
                    SelectedServices,
                    Stylists,
                    selectedDate,
                    CreateBooking
                )
            );
        }


        /// <summary>
        /// Runs for every month load. The synchronous part comes first: it fixes SelectedDate and
        /// StartOfCalendar, puts the same 42 cells back into the grid and builds the request. The
        /// server call, the marking of days and the restoring of the buttons then run in the queued
        /// main-thread action.
        /// </summary>
        private void GetAvailableAppointments(DateTime date)
        {
            var page = (DateSelectorPage) Page;

            // Next stays disabled until a reply is processed. When the server call fails, nothing
            // re-enables it.
            page.NextBtn.IsEnabled = false;

            IsLoading = true;

            // Assigning the 1st recomputes StartOfCalendar, and the cell updates below depend on
            // that value.
            SelectedDate = date.StartOfMonth();

            if (page.DaysGrid.Children.Count > 0)
            {
                // The 42 controls are removed and added back so the grid shows them again after
                // being hidden. The controls themselves are kept.
                page.DaysGrid.Children.Clear();
            }

            foreach (var calendarDayView in CalendarDayViews)
            {
                calendarDayView.CalendarDay.Update(StartOfCalendar, SelectedDate, false);
                // Each cell's visibility follows the inverse of an IsLoading property on that
                // cell's binding context. The binding is set again on every load.
                calendarDayView.SetBinding(VisualElement.IsVisibleProperty, nameof(IsLoading), converter: new InverseBooleanConverter());
                page.DaysGrid.Children.Add(calendarDayView);
            }

            // BookingId is 0 when there is no existing booking. The salon is sent by its
            // CustomerId and each selected service by its Service. SelectedServices and Salon must
            // be non-null, or this throws before anything is queued.
            CreateBooking = new CreateBookingTU
            {
                ClientId = ClientId,
                BookingId = ExistingBooking?.BookingId ?? 0,
                SalonId = Salon.CustomerId,
                SelectedDate = SelectedDate,
                SelectedServices = SelectedServices.Select(x => x.Service).ToList(),
                MakeBooking = MakeBooking,
                MakePendingBooking = MakePendingBooking,
                PendingBookingId = PendingBookingId,
                Rebooking = _rebooking,
                Reschedule = _rescheduling
            };

            Device.BeginInvokeOnMainThread(async () =>
            {
                Page.ForceLayout();

                // The request is replaced by the server's reply. The reply carries
                // DailyBookingSlots, with each date given as a URL-safe string. When the server
                // can't be reached, the month stays without selectable days.
                try
                {
                    CreateBooking = await App.ApiService.GetAvailableAppointmentsAsync(
                        App.CurrentLocalStorage.MobileNumber, CreateBooking);
                }
                catch (Exception e)
                {
                    // Returns before Next is re-enabled and before the grid is made visible again.
                    // Only IsLoading is restored.
                    Console.WriteLine(e);
                    IsLoading = false;
                    return;
                }

                if (CreateBooking.DailyBookingSlots != null)
                {
                    foreach (var dailyBookingSlot in CreateBooking.DailyBookingSlots)
                    {
                        // The parsed date must equal a cell's Date exactly, as DateTime.Equals
                        // compares ticks. A time part on either side means no cell matches.
                        var day = dailyBookingSlot.Date.DateFromUrlSafeString();

                        // Slot dates outside the 42 shown cells have no matching control and are
                        // skipped.
                        var existingDay = CalendarDayViews.FirstOrDefault(x => x.CalendarDay.Date.Equals(day));

                        if (existingDay != null)
                        {
                            existingDay.CalendarDay.IsSelectable = true;
                        }
                    }
                }

                // The reply replaced the request, so the rebooking and reschedule flags are
                // written again before this object is handed to the time page.
                CreateBooking.Rebooking = _rebooking;
                CreateBooking.Reschedule = _rescheduling;

                foreach (var calendarDayView in _calendarDayViews)
                {
                    calendarDayView.CalendarDay.ProcessVisibility();
                }

                RaiseAllProperties();
                page.ForceLayout();
                // IsLoading is cleared before the two button states are raised, because both read
                // it.
                IsLoading = false;

                page.NextBtn.IsEnabled = true;
                OnPropertyChanged(nameof(PreviousEnabled));
                OnPropertyChanged(nameof(NextEnabled));

                // Undoes the hiding done when ShowDays is set to false.
                page.DaysGrid.IsVisible = true;

                return;
            });
        }
    }
}
