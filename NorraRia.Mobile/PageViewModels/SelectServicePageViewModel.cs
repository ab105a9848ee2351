/*
 * Backs a salon booking screen where the client picks services before moving on to stylist
 * selection. LoadAsync fetches services, stylists, skin-test dates and colour history from
 * App.ApiService. It builds category view models, then, on the main thread, restores any services
 * of an existing booking and subscribes to their change events. The ServiceCategoryViewModels
 * getter hides colour categories unless the client has had a colour service, the salon ignores
 * that rule, or a skin test is still valid. Each category or service change reruns the follow-on
 * warning and CanGoNext checks, and CanGoNext gates the command that pushes
 * SelectStylistPageViewModel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.Model.TransmissionUnits;
using Xamarin.Forms;

namespace NorraRia.Mobile.PageViewModels
{
    public class SelectServicePageViewModel : PageViewModel
    {
        /// <summary>
        /// Read by the SelectStylistPageCommand can-execute delegate; it is written through
        /// CanGoNext, which also calls ChangeCanExecute so bound controls re-query it.
        /// </summary>
        private bool _canGoNext;
        private int _clientId;
        private BookingTU _existingBooking;
        private bool _hasHadColourService;
        private bool _isLoaded;
        /// <summary>
        /// Set only in the constructor and used here only to forward to SelectStylistPageViewModel.
        /// </summary>
        private bool _rebooking;
        private bool _rescheduling;
        private bool _isLoggedIn;
        private DateTime? _lastSkinTest;
        private DateTime? _nextSkinTestWarning;
        private Salon _salon;
        private Command _selectStylistPageCommand;
        private ServiceCategoryViewModel _serviceCategoryViewModel;
        private List<ServiceCategoryViewModel> _serviceCategoryViewModels;
        private List<StylistDetailViewModel> _stylistDetailViewModels;

        public SelectServicePageViewModel(Salon salon, int clientId, BookingTU existingBooking = null,
            bool rebooking = false, bool rescheduling = false)
        {
            Title = "Select Service";
            Salon = salon;
            ClientId = clientId;
            ExistingBooking = existingBooking;
            ServiceCategoryViewModels = new List<ServiceCategoryViewModel>();

            HeaderClickCommand = new Command<ServiceCategoryViewModel>(ExecuteHeaderClickCommand);
            _rebooking = rebooking;
            _rescheduling = rescheduling;

            // Each construction of this page view model sets the app-wide PendingBookingId back to
            // zero.
            App.PendingBookingId = 0;
        }

        public ICommand HeaderClickCommand { get; }

        public Command<ServiceViewModel> ServiceSelectedToggle
        {
            // The getter builds a new Command on each read. Flipping Selected and then raising
            // ServiceCategoryViewModels makes bindings re-read that list, whose getter re-applies
            // the colour-category filter.
            get { return new Command<ServiceViewModel>(x =>
            {
                x.Selected = !x.Selected;
                OnPropertyChanged("ServiceCategoryViewModels");
            }); }
        }

        public ICommand SelectStylistPageCommand
        {
            get
            {
                // Created on first read and cached; its can-execute delegate reads _canGoNext, so
                // the button state follows only changes made through the CanGoNext setter.
                return _selectStylistPageCommand ??
                       (_selectStylistPageCommand =
                           new Command(HandleSelectStylistPage, () => _canGoNext));
            }
        }

        public bool IsLoggedIn
        {
            get { return _isLoggedIn; }
            set
            {
                try
                {
                    if (value == _isLoggedIn) return;
                    _isLoggedIn = value;
                    OnPropertyChanged();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
        }

        public ServiceCategoryViewModel ServiceCategoryViewModel
        {
            get { return _serviceCategoryViewModel; }
            set
            {
                try
                {
                    if (value == _serviceCategoryViewModel) return;
                    _serviceCategoryViewModel = value;
                    OnPropertyChanged();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
        }

        public bool HasValidSkinTest
        {
            get
            {
                // Both dates must be present, but LastSkinTest is only checked for a value and its
                // date plays no further part. With a warning date on day D, the result is true
                // through day D-1 and false from day D on, because the comparison is strict.
                if (!LastSkinTest.HasValue || !NextSkinTestWarning.HasValue) return false;
                var today = DateTime.Today;
                // Whenever the test was taken, it stays valid only until its warning date.
                return NextSkinTestWarning != null && today < NextSkinTestWarning;
            }
        }

        public string CustomOnlineBookingMessage => Salon.CustomOnlineBookingMessage;

        /// <summary>
        /// Together with LastSkinTest and NextSkinTestWarning, this feeds the colour filter in the
        /// ServiceCategoryViewModels getter and the skin-test alert flags.
        /// </summary>
        public bool HasHadColourService
        {
            get { return _hasHadColourService; }
            set
            {
                try
                {
                    if (value == _hasHadColourService) return;
                    _hasHadColourService = value;
                    OnPropertyChanged();
                    OnPropertyChanged("ServiceCategoryViewModel");
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
        }

        /// <summary>
        /// Sums over the filtered list, so services in hidden colour categories are not counted.
        /// </summary>
        public int AvailableServiceCount => ServiceCategoryViewModels.Sum(x => x.ServiceViewModels.Count);

        /// <summary>
        /// Also reads the filtered list, so it is false while colour categories are hidden, even
        /// when the salon has them.
        /// </summary>
        public bool SalonOffersColourService => ServiceCategoryViewModels.Count(x => x.IsColourServiceCategory) > 0;

        public DateTime? LastSkinTest
        {
            get { return _lastSkinTest; }
            set
            {
                try
                {
                    if (value == _lastSkinTest) return;
                    _lastSkinTest = value;
                    OnPropertyChanged();
                    OnPropertyChanged("ServiceCategoryViewModel");
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
        }

        public DateTime? NextSkinTestWarning
        {
            get { return _nextSkinTestWarning; }
            set
            {
                try
                {
                    if (value == _nextSkinTestWarning) return;
                    _nextSkinTestWarning = value;
                    OnPropertyChanged();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
        }

        public bool ShowPrices => App.ShowPrices;

        public bool IsLoaded
        {
            get { return _isLoaded; }
            set
            {
                if (value == _isLoaded) return;
                _isLoaded = value;
                OnPropertyChanged();
            }
        }

        public BookingTU ExistingBooking
        {
            get { return _existingBooking; }
            set
            {
                try
                {
                    if (value == _existingBooking) return;
                    _existingBooking = value;
                    OnPropertyChanged();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
        }

        /// <summary>
        /// Formats with the long date pattern of the current culture; when NextSkinTestWarning is
        /// null the date part is empty.
        /// </summary>
        public string SkinWarningText => $"You are due to have a skin test on the {NextSkinTestWarning:D}";

        /// <summary>
        /// This and ShouldDisplaySkinTestAlertWithIgnoreOn differ only in
        /// Salon.IgnoreHasHadColourService, so at most one is true. Both stay false when the client
        /// has had a colour service or the salon has a custom online booking message.
        /// </summary>
        public bool ShouldDisplaySkinTestAlert =>
            !HasHadColourService && !Salon.IgnoreHasHadColourService && string.IsNullOrEmpty(Salon.CustomOnlineBookingMessage);

        public bool ShouldDisplaySkinTestAlertWithIgnoreOn =>
        !HasHadColourService && Salon.IgnoreHasHadColourService && string.IsNullOrEmpty(Salon.CustomOnlineBookingMessage);

        /// <summary>
        /// Holds exactly when NextSkinTestWarning has a value no later than 84 days from now, which
        /// includes warning dates already past; LastSkinTest alone cannot make it true.
        /// </summary>
        public bool ShouldDisplaySkinTestWarning =>
            (LastSkinTest != null || NextSkinTestWarning != null) &&
            NextSkinTestWarning != null && NextSkinTestWarning <= DateTime.Now.AddDays(84);

        public List<StylistDetailViewModel> StylistDetailViewModels
        {
            get { return _stylistDetailViewModels; }
            set
            {
                try
                {
                    if (value == _stylistDetailViewModels) return;
                    _stylistDetailViewModels = value;
                    OnPropertyChanged();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
        }

        public List<ServiceViewModel> SelectedServices
        {
            get
            {
                // Built fresh on each read from the filtered category list, so a selected service
                // inside a hidden colour category is not returned.
                var selectedServices = new List<ServiceViewModel>();
                foreach (var serviceCategory in ServiceCategoryViewModels)
                    foreach (var service in serviceCategory.ServiceViewModels)
                        if (service.Selected) selectedServices.Add(service);

                return selectedServices;
            }
        }

        public bool CanGoNext
        {
            get { return _canGoNext; }
            set
            {
                try
                {
                    if (value == _canGoNext) return;
                    _canGoNext = value;
                    _selectStylistPageCommand.ChangeCanExecute();
                    OnPropertyChanged();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
        }

        public int ClientId
        {
            get { return _clientId; }
            set
            {
                try
                {
                    if (value == _clientId) return;
                    _clientId = value;
                    OnPropertyChanged();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
        }

        public List<ServiceCategoryViewModel> ServiceCategoryViewModels
        {
            get
            {
                // When the filter applies, each read returns a new list holding the same category
                // objects. Adding to that list does not change the stored one, while selections
                // made on its items still reach the shared view models.
                if (HasHadColourService || _salon.IgnoreHasHadColourService || HasValidSkinTest)
                    return _serviceCategoryViewModels;
                return _serviceCategoryViewModels.
                    Where(x => !x.IsColourServiceCategory)
                    .ToList();
            }
            set
            {
                try
                {
                    // Reference comparison: assigning a different list with equal contents still
                    // raises the change.
                    if (value == _serviceCategoryViewModels) return;
                    _serviceCategoryViewModels = value;
                    OnPropertyChanged();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
        }

        public Salon Salon
        {
            get { return _salon; }
            set
            {
                try
                {
                    if (value == _salon) return;
                    _salon = value;
                    OnPropertyChanged();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
        }

        /// <summary>
        /// True when a colour category flagged ForceFollowOnService has a selection and no
        /// non-colour category has one. Example: a service from such a category selected alone
        /// gives true; adding any service from a non-colour category gives false.
        /// </summary>
        public bool ColourServiceIsSelectedAndNeedsFollowOnService =>
            AnyColourServiceIsSelected && !AnyNonColourServiceIsSelected;

        private bool AnyColourServiceIsSelected =>
            ServiceCategoryViewModels.Count(x => x.IsColourServiceCategory && x.HasServiceSelected
                                                                           && x.ForceFollowOnService) > 0;

        private bool FollowOnServicesAreSelectedCorrectly
        {
            get
            {
                // For each selected service whose Service has follow-on services, at least one of
                // its FollowOnServices must be selected. With no such service selected, All over
                // an empty sequence returns true.
                var servicesWithFollowOns = SelectedServices.Where(x => x.Service.HasFollowOnServices);
                return servicesWithFollowOns.Select(service => service.FollowOnServices.Count(x => x.Selected)).All(selectedCount => selectedCount != 0);
            }
        }

        private bool AnyNonColourServiceIsSelected =>
            ServiceCategoryViewModels.Count(x => !x.IsColourServiceCategory && x.HasServiceSelected) > 0;

        public bool HasCustomOnlineBookingMessage => !string.IsNullOrEmpty(Salon.CustomOnlineBookingMessage);

        /// <summary>
        /// async void: the caller cannot await loading or observe its exceptions; completion is
        /// signalled through IsLoaded and IsLoading, and a failed request only clears IsLoading.
        /// </summary>
        public async void LoadAsync()
        {
            // IsLoading is set before the client-salon lookup and the request. It is cleared
            // either at the end of the main-thread block below or by the outer catch.
            IsLoading = true;
            var clientSalon = App.CurrentLocalStorage.EnsureClientSalon(_salon.CustomerId);
            try
            {
                // The API call and the property assignments run on a worker thread; selection
                // restore and event wiring are queued to the main thread below.
                await Task.Run(async () =>
                {
                    var availableServices = await App.ApiService.GetAvailableServicesAsync(
                        App.CurrentLocalStorage.MobileNumber, clientSalon.SalonClientId, Salon.CustomerId,
                        ExistingBooking?.BookingId);

                    // App.ShowPrices is updated here, before the category view models below read
                    // it.
                    App.SetShowPrices(availableServices.ShowPrices);
                    App.SetForceOnlineBookingDeposits(availableServices.ForceOnlineBookingDeposits);
                    App.SetPreviousCompletedBookingCount(availableServices.PreviousCompletedBookingCount);
                    LastSkinTest = availableServices.LastSkinTest;
                    NextSkinTestWarning = availableServices.NextSkinTestWarning;
                    HasHadColourService = availableServices.HasHadColourService;
                    // Stylists are ordered by DiaryPosition, and this one list is handed to every
                    // category view model, so categories share the same stylist detail instances.
                    StylistDetailViewModels = (from stylist in availableServices.Stylists
                                               orderby stylist.DiaryPosition
                                               select new StylistDetailViewModel(stylist)).ToList();
                    // Cleared before new category view models are built from this response.
                    ServiceViewModelRepository.Clear();
                    // Categories are built in OnlineBookingOrder from the full response; the
                    // colour filter is applied later, on each read of ServiceCategoryViewModels.
                    var serviceCategoryViewModels = (from serviceCategory in
                        availableServices.ServiceCategories.OrderBy(x => x.OnlineBookingOrder)
                                                     select new ServiceCategoryViewModel(serviceCategory,
                                                         App.ShowPrices,
                                                         StylistDetailViewModels)).ToList();

                    ServiceCategoryViewModels = serviceCategoryViewModels;

                    // The worker lambda finishes once this block is queued, so the awaited task
                    // can complete before selections are restored. IsLoaded and IsLoading are set
                    // only at the end of this block.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            //Add any existing booking services
                            if (availableServices.ExistingBooking != null)
                            {
                                // Uses the existing booking returned in the response rather than
                                // the ExistingBooking property. Each booked service is matched by
                                // ServiceId within the filtered categories, so a colour service
                                // hidden by the filter is reported as unavailable.
                                foreach (var service in availableServices.ExistingBooking.BookingServices.ToList()
                                )
                                {
                                    var existingService = ServiceCategoryViewModels.SelectMany(x =>
                                            x.ServiceViewModels.Where(y => y.ServiceId.Equals(service.ServiceId)))
                                        .FirstOrDefault();
                                    if (existingService == null)
                                    {
                                        // The user-facing text is passed as the MessagingCenter
                                        // message name, so a subscriber must listen for that exact
                                        // string.
                                        MessagingCenter.Send(this,
                                            $"The service '{service.ServiceName}' is not available for booking online. Please call the Salon.");
                                    }
                                    else
                                    {
                                        // Selected is set before any handlers are attached below,
                                        // so this does not run ServiceCategoryPropertyChanged at
                                        // this point.
                                        existingService.Selected = true;
                                        // The stylist is looked up by StylistId among this
                                        // service's own StylistInformationViewModels; the service
                                        // stays selected even when no stylist matches.
                                        var stylist =
                                            existingService.StylistInformationViewModels.FirstOrDefault(
                                                x => x.StylistId.Equals(service.StylistId));
                                        if (stylist == null)
                                            MessagingCenter.Send(this,
                                                $"{service.StylistName} is no longer available for booking online. Please call the Salon.");
                                        else stylist.Selected = true;
                                    }
                                }
                            }

                            // When exactly one category is visible, it is opened so its services
                            // show without a header tap.
                            var justOneCategory = ServiceCategoryViewModels.Count == 1;
                            foreach (var serviceCategory in ServiceCategoryViewModels)
                            {
                                if (justOneCategory)
                                    serviceCategory.Expanded = true;
                                serviceCategory.PropertyChanged += ServiceCategoryPropertyChanged;
                                foreach (var service in serviceCategory.ServiceViewModels)
                                {
                                    // Each service notifies both its category and this page, and
                                    // each stylist notifies its service. These handlers are
                                    // attached to the objects newly built on this load.
                                    service.PropertyChanged +=
                                        serviceCategory.ServicePropertyChanged;
                                    service.PropertyChanged += ServiceCategoryPropertyChanged;
                                    foreach (var stylist in service.StylistInformationViewModels)
                                    {
                                        stylist.PropertyChanged +=
                                            service.StylistPropertyChanged;
                                    }
                                }

                                // Called after the handlers are attached, so any change
                                // notifications it raises reach ServiceCategoryPropertyChanged and
                                // recompute the warnings and CanGoNext for restored selections.
                                serviceCategory
                                    .RaiseAllProperties();
                            }
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e.ToString());
                        }

                        // Placed after the catch, so a failure in the wiring above still ends with
                        // the page marked loaded and not loading.
                        RaiseAllProperties();
                        IsLoaded = true;
                        IsLoading = false;
                    });

                    return true;
                });
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                IsLoading = false;
            }
        }

        public async void HandleSelectStylistPage()
        {
            // Passes the filtered category list, so hidden colour categories are not handed on,
            // together with the skin-test and booking state.
            await ViewModelNavigation.PushAsync(new SelectStylistPageViewModel(ServiceCategoryViewModels,
                StylistDetailViewModels, Salon, ClientId, LastSkinTest, NextSkinTestWarning,
                HasHadColourService, ExistingBooking, _rebooking, _rescheduling));
        }

        private void ExecuteHeaderClickCommand(ServiceCategoryViewModel item)
        {
            // Bound through HeaderClickCommand; only the Expanded flag of the tapped category
            // changes.
            item.Expanded = !item.Expanded;
        }

        /// <summary>
        /// Sets ShowFollowOnServiceMessage from the current selection state; the clearing branch
        /// walks SelectedServices only.
        /// </summary>
        private void ToggleFollowUpWarnings()
        {
            // With nothing selected, or no forcing colour service selected without another
            // service and every follow-on in place, all warnings are cleared.
            if (ServiceCategoryViewModels.Count(x => x.HasServiceSelected) <= 0 ||
                !ColourServiceIsSelectedAndNeedsFollowOnService && FollowOnServicesAreSelectedCorrectly)
            {
                foreach (var service in SelectedServices)
                    service.ShowFollowOnServiceMessage = false;
            }
            else if (ColourServiceIsSelectedAndNeedsFollowOnService || !FollowOnServicesAreSelectedCorrectly)
            {
                // When flagging, every selected service in a visible colour category is flagged,
                // even when the unmet rule is a missing follow-on elsewhere. Example: a forcing
                // colour service selected alone flags itself. Adding a non-colour service that has
                // follow-ons but none chosen flags both services.
                foreach (var colourCategory in ServiceCategoryViewModels.Where(x => x.IsColourServiceCategory))
                    foreach (var service in colourCategory.ServiceViewModels.Where(x => x.Selected))
                        service.ShowFollowOnServiceMessage = true;

                // Each item here is the sequence of one category's services whose Service has
                // follow-ons; a selected one with none of its FollowOnServices selected is
                // flagged.
                foreach (var category in ServiceCategoryViewModels.Select(x =>
                    x.ServiceViewModels.Where(y => y.Service.HasFollowOnServices)))
                    foreach (var service in category.Where(x => x.Selected && x.FollowOnServices.Count(y => y.Selected) == 0))
                        service.ShowFollowOnServiceMessage = true;
            }
        }

        private void ServiceCategoryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Wired to every category and service, this runs on any property change whatever its
            // name, first updating the warnings and then CanGoNext.
            ToggleFollowUpWarnings();
            // CanGoNext ends true only when something is selected, no forcing colour service
            // stands alone, and every selected service with follow-ons has one of them chosen.
            if (ServiceCategoryViewModels.Count(x => x.HasServiceSelected) <= 0)
                CanGoNext = false;
            else if (ColourServiceIsSelectedAndNeedsFollowOnService || !FollowOnServicesAreSelectedCorrectly)
                CanGoNext = false;
            else
                CanGoNext = true;
        }
    }
}
