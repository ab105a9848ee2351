/*
 * Backs the page where the client picks a team member for each selected service, then moves on to
 * choosing a date. The constructor stores the service categories, stylists, salon, client and
 * booking data. Assigning the categories subscribes to every service's PropertyChanged, and each
 * notification reruns a check that sets CanGoNext only when every selected service has at least
 * one stylist selected. CanGoNext in turn decides whether SelectDatePageCommand can execute, and
 * running that command pushes a SelectDatePageViewModel built from the current selection and the
 * rebooking and rescheduling flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.Model.TransmissionUnits;
using Xamarin.Forms;

namespace NorraRia.Mobile.PageViewModels
{
    public class SelectStylistPageViewModel : PageViewModel
    {
        /// <summary>
        /// Read by the CanExecute delegate of _selectDatePageCommand; change it only through
        /// CanGoNext so the command is told to re-query.
        /// </summary>
        private bool _canGoNext;
        private BookingTU _existingBooking;
        private bool _hasHadColourService;
        private bool _isLoaded;
        private bool _isLoggedIn;
        /// <summary>
        /// Fixed at construction and only forwarded to the date page.
        /// </summary>
        private readonly bool _rebooking;
        private readonly bool _rescheduling;
        private int _clientId;
        private DateTime? _lastSkinTest;
        private DateTime? _nextSkinTestWarning;
        private Salon _salon;
        private Command _selectDatePageCommand;
        private List<ServiceCategoryViewModel> _serviceCategoryViewModels;
        private List<StylistDetailViewModel> _stylistDetailViewModels;

        public SelectStylistPageViewModel(List<ServiceCategoryViewModel> serviceCategoryViewModels,
            List<StylistDetailViewModel> stylistDetailViewModels, Salon salon, int clientId, DateTime? lastSkinTest,
            DateTime? nextSkinTestWarning, bool hasHadColourService, BookingTU existingBooking, bool rebooking,
            bool rescheduling)
        {
            Title = "Select Team Member";
            // Replaced a few lines later by the passed list, whose setter then hooks the service
            // events; this empty list hooks nothing.
            ServiceCategoryViewModels = new List<ServiceCategoryViewModel>();
            HeaderClickCommand = new Command<ServiceViewModel>(ExecuteHeaderClickCommand);

            // Created before the list assignments below, so any CanGoNext change they cause
            // already reaches this command; it starts disabled because _canGoNext is false.
            _selectDatePageCommand = new Command(HandleSelectDatePage, () => _canGoNext);
            // The page starts idle; IsLoading only turns true while the date page is being pushed.
            IsLoading = false;

            ServiceCategoryViewModels = serviceCategoryViewModels;
            // Must follow the categories: this setter runs StylistPropertyCheck, which reads
            // SelectedServices from ServiceCategoryViewModels.
            StylistDetailViewModels = stylistDetailViewModels;
            Salon = salon;
            ClientId = clientId;
            LastSkinTest = lastSkinTest;
            NextSkinTestWarning = nextSkinTestWarning;
            HasHadColourService = hasHadColourService;
            ExistingBooking = existingBooking;
            _rebooking = rebooking;
            _rescheduling = rescheduling;
        }

        public ICommand HeaderClickCommand { get; }

        public ICommand SelectDatePageCommand => _selectDatePageCommand;

        /// <summary>
        /// Expression-bodied, so each read builds a new Command; the toggle flips Selected on
        /// whatever item the view passes.
        /// </summary>
        public Command<ServiceViewModel> ServiceSelectedToggle => new Command<ServiceViewModel>(
            x => { x.Selected = !x.Selected; });

        public Command<StylistInformationViewModel> StylistSelectedToggle => new Command<StylistInformationViewModel>(
            x => { x.Selected = !x.Selected; });

        public bool IsLoggedIn
        {
            get => _isLoggedIn;
            set
            {
                // Same setter pattern throughout: an unchanged value raises no notification, and
                // any exception thrown by a PropertyChanged handler is caught and written to the
                // console instead of reaching the caller.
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
            get
            {
                // Recomputed on every read as a new list of the services flagged Selected across
                // all categories, in category order.
                return ServiceCategoryViewModels.SelectMany(x => x.ServiceViewModels.Where(y => y.Selected))
                    .ToList();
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
                    OnPropertyChanged(nameof(HasHadColourService));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        public DateTime? LastSkinTest
        {
            get => _lastSkinTest;
            set
            {
                try
                {
                    if (value == _lastSkinTest)
                    {
                        return;
                    }

                    _lastSkinTest = value;
                    OnPropertyChanged(nameof(LastSkinTest));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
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
                    OnPropertyChanged(nameof(ClientId));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        public DateTime? NextSkinTestWarning
        {
            get => _nextSkinTestWarning;
            set
            {
                try
                {
                    if (value == _nextSkinTestWarning)
                    {
                        return;
                    }

                    _nextSkinTestWarning = value;
                    OnPropertyChanged(nameof(NextSkinTestWarning));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        /// <summary>
        /// The first test is true when either date is set, but the lifted comparison is false when
        /// NextSkinTestWarning is null, so the result is true only if NextSkinTestWarning is set
        /// and no more than 84 days after now; for example 30 days ahead gives true, 100 days ahead
        /// false, and a past date true.
        /// </summary>
        public bool ShouldDisplaySkinTestWarning => (LastSkinTest ?? NextSkinTestWarning).HasValue &&
                                                    NextSkinTestWarning <=
                                                    DateTime.Now.AddDays(84);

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

        public List<StylistDetailViewModel> StylistDetailViewModels
        {
            get => _stylistDetailViewModels;
            set
            {
                try
                {
                    if (value == _stylistDetailViewModels)
                    {
                        return;
                    }

                    _stylistDetailViewModels = value;
                    // Re-evaluates CanGoNext before notifying; the check itself reads the selected
                    // services, not this list.
                    StylistPropertyCheck();
                    OnPropertyChanged(nameof(StylistDetailViewModels));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        public bool CanGoNext
        {
            get => _canGoNext;
            set
            {
                try
                {
                    if (value == _canGoNext)
                    {
                        return;
                    }

                    _canGoNext = value;
                    // Tells the command its CanExecute result may have changed, so a bound button
                    // enables or disables with this flag.
                    _selectDatePageCommand?.ChangeCanExecute();
                    OnPropertyChanged(nameof(CanGoNext));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        public List<ServiceCategoryViewModel> ServiceCategoryViewModels
        {
            get => _serviceCategoryViewModels;
            set
            {
                try
                {
                    if (value == _serviceCategoryViewModels)
                    {
                        return;
                    }

                    _serviceCategoryViewModels = value;
                    OnPropertyChanged(nameof(ServiceCategoryViewModels));
                    // Every service of the categories gets the handler, so a service selected
                    // later also triggers StylistPropertyChanged.
                    HookupEvents();
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        void HookupEvents()
        {
            // SelectMany is enumerated here, so only the services present now are subscribed;
            // services added to a category's list afterwards get no handler.
            var services = ServiceCategoryViewModels.SelectMany(x => x.ServiceViewModels);
            foreach (var serviceViewModel in services)
            {
                serviceViewModel.PropertyChanged += StylistPropertyChanged;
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

        /// <summary>
        /// Walks the selected services in order: the first one with no selected stylist sets
        /// CanGoNext false and breaks; every earlier pass sets it true. For example, service A with
        /// one stylist and B with none give true after A, then false at B. With no selected service
        /// the loop never runs and CanGoNext keeps its previous value, which is why
        /// StylistPropertyChanged clears it first.
        /// </summary>
        void StylistPropertyCheck()
        {
            foreach (var serviceViewModel in SelectedServices)
            {
                if (serviceViewModel.StylistInformationViewModels.Count(x => x.Selected) == 0)
                {
                    CanGoNext = false;
                    break;
                }
                else
                {
                    CanGoNext = true;
                }
            }
        }

        /// <summary>
        /// Runs StylistPropertyCheck on any property change of a hooked service,
        /// whatever property changed; with no service selected any more, CanGoNext is false.
        /// </summary>
        void StylistPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Without this, deselecting the last service would leave CanGoNext at its last value,
            // because the check below does nothing for an empty selection.
            if (SelectedServices.Count == 0)
                CanGoNext = false;
            StylistPropertyCheck();
        }

        /// <summary>
        /// IsLoaded and IsLoading are reset once the push has finished.
        /// </summary>
        async void HandleSelectDatePage()
        {
            IsLoaded = false;
            IsLoading = true;
            // SelectedServices is evaluated here, so the date page gets a new list holding the
            // services selected at this moment.
            await ViewModelNavigation.PushAsync(new SelectDatePageViewModel(Salon, _clientId, SelectedServices,
                StylistDetailViewModels, ExistingBooking, _rebooking, _rescheduling));
            IsLoaded = true;
            IsLoading = false;
        }

        /// <summary>
        /// Toggles the expanded state of the tapped service's header; static because it touches no
        /// view-model state.
        /// </summary>
        static void ExecuteHeaderClickCommand(ServiceViewModel item)
        {
            item.Expanded = !item.Expanded;
        }
    }
}
