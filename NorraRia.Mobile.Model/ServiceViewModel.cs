/*
 * Presents one service for selection. It wraps a ServiceTU, builds a StylistInformationViewModel
 * per stylist in diary-position order, and derives display values such as the time range, price
 * text, summary and selection colours. Selection is stored on the wrapped ServiceTU. Toggling it
 * through either command or the Selected setter raises change events and then calls
 * ReevaluateState so dependent colours refresh. Follow-on services are looked up by id in
 * ServiceViewModelRepository on every read, which is why colours depend on other services'
 * selection. Stylist selection changes reach this object only after SetupStylistPropertyChange has
 * subscribed StylistPropertyChanged to each stylist.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.Model.TransmissionUnits;
using Xamarin.Forms;

namespace NorraRia.Mobile.Model
{
    public class ServiceViewModel : INotifyPropertyChanged
    {
        private bool _expanded;
        private ICommand _itemClickCommand;
        private Command _serviceSelected;
        /// <summary>
        /// Backs ShowFollowOnServiceMessage; it is reset without an event when the service is
        /// deselected.
        /// </summary>
        private bool _showFollowOnMessage;

        private ObservableCollection<StylistInformationViewModel> _stylistInformationViewModels;

        public ServiceViewModel(ServiceTU service, bool showPrices, IReadOnlyCollection<StylistDetailViewModel> stylistDetailViewModels, bool expanded = false)
        {
            Service = service;
            _expanded = expanded;
            ShowPrices = showPrices;

            // Stylists are ordered by DiaryPosition before wrapping, so the collection and
            // anything bound to it follow diary order.
            _stylistInformationViewModels = new ObservableCollection<StylistInformationViewModel>(service.Stylists.OrderBy(x => x.DiaryPosition).Select(x => new StylistInformationViewModel(x)));

            foreach (var stylistInformationViewModel in _stylistInformationViewModels)
            {
                // Matched by StylistId and the first match wins; a stylist with no matching detail
                // keeps a null StylistLevel.
                var stylistDetailViewModel = stylistDetailViewModels.FirstOrDefault(x => x.StylistId.Equals(stylistInformationViewModel.StylistId));
                if (stylistDetailViewModel != null)
                    stylistInformationViewModel.StylistLevel = stylistDetailViewModel.StylistLevel;
            }
        }

        public bool ShowPrices { get; }

        public ServiceTU Service { get; }

        public string StateIcon => Expanded ? "\uF106" : "\uF107";

        public bool ShouldShowFollowOnServices
        {
            // Reads the wrapped unit directly; ReevaluateState raises this change because the
            // value depends on Selected.
            get { return Service.Selected && Service.HasFollowOnServices; }
        }

        public bool Expanded
        {
            get => _expanded;
            set
            {
                if (_expanded == value)
                    return;

                _expanded = value;
                OnPropertyChanged(nameof(Expanded));
                OnPropertyChanged(nameof(StateIcon));
            }
        }
 
        /// <summary>
        /// Resolved on each read in the order of the follow-on ids; ids not present in the
        /// repository are left out.
        /// </summary>
        public List<ServiceViewModel> FollowOnServices => ServiceViewModelRepository.List(Service.FollowOnServiceIdsAsArray);

        public Command ServiceSelected
        {
            get
            {
                // Created once on first read and then reused; executing it toggles Selected, the
                // same as ItemClickCommand.
                _serviceSelected = _serviceSelected ?? new Command(s => { Selected = !Selected; });
                return _serviceSelected;
            }
        }
        
        public int StylistCount => StylistInformationViewModels.Count;
        public int SelectedStylistCount => StylistInformationViewModels.Count(x => x.Selected);

        public string ServiceTimes
        {
            get
            {
                // Each stylist's total is MinutesToComplete plus MinutesToProcess; with no
                // stylists, Min throws InvalidOperationException.
                var min = StylistInformationViewModels.Min(x => x.MinutesToComplete + x.MinutesToProcess);
                var max = StylistInformationViewModels.Max(x => x.MinutesToComplete + x.MinutesToProcess);

                // Example: totals of 45 and 60 give "45 - 60mins"; if every total is 45 the result
                // is "45mins".
                return min != max ? $"{min} - {max}mins" : $"{min}mins";
            }
        }

        /// <summary>
        /// The default text is used only when no custom message is set.
        /// </summary>
        public string FollowOnServiceMessage => string.IsNullOrEmpty(Service.FollowOnServiceMessage)
            ? "You must also select a follow on service"
            : Service.FollowOnServiceMessage;

        public string Summary
        {
            get
            {
                if (HasSelectedStylists)
                {
                    return $"{SelectedStylistCount} selected";
                }
                else
                {
                    // Example: one stylist gives "1 team member", three give "3 team members" and
                    // none gives "0 team members".
                    return StylistInformationViewModels.Count.Equals(1) ? $"{StylistInformationViewModels.Count} team member" : $"{StylistInformationViewModels.Count} team members";
                }
            }
        }

        public bool HasSelectedStylists {
            get
            {
                return StylistInformationViewModels.Count(x => x.Selected) > 0;
            }
        }

        /// <summary>
        /// Lazily created and cached in _itemClickCommand; it toggles Selected like
        /// ServiceSelected.
        /// </summary>
        public ICommand ItemClickCommand => _itemClickCommand ?? (_itemClickCommand = new Command(x =>
        {
            Selected = !Selected;
        }));

        public int ServiceId
        {
            get => Service.ServiceId;
            set
            {
                if (value == Service.ServiceId)
                    return;

                Service.ServiceId = value;
                OnPropertyChanged(nameof(ServiceId));
            }
        }

        public bool ShowFollowOnServiceMessage
        {
            get => _showFollowOnMessage;
            set
            {
                if (value == _showFollowOnMessage)
                    return;

                _showFollowOnMessage = value;
                OnPropertyChanged(nameof(ShowFollowOnServiceMessage));
            }
        }

        public string ServiceName
        {
            get => Service.ServiceName;
            set
            {
                if (value == Service.ServiceName)
                    return;

                Service.ServiceName = value;
                OnPropertyChanged(nameof(ServiceName));
            }
        }

        public string ServiceOnlineDescription
        {
            get => Service.ServiceOnlineDescription;
            set
            {
                if (value == Service.ServiceOnlineDescription)
                    return;

                Service.ServiceOnlineDescription = value;
                OnPropertyChanged(nameof(ServiceOnlineDescription));
            }
        }

        public decimal LowestPrice
        {
            get => Service.LowestPrice;
            set
            {
                if (value == Service.LowestPrice)
                    return;

                Service.LowestPrice = value;
                OnPropertyChanged(nameof(LowestPrice));
            }
        }

        public decimal HighestPrice
        {
            get => Service.HighestPrice;
            set
            {
                if (value == Service.HighestPrice)
                    return;

                Service.HighestPrice = value;
                OnPropertyChanged(nameof(HighestPrice));
            }
        }

        /// <summary>
        /// Example: LowestPrice 20 and HighestPrice 35 give "From £20.00", and equal prices give
        /// "£20.00". The N format follows the current culture's separators and decimal digits.
        /// </summary>
        public string ThePrice => Service.HighestPrice != LowestPrice ? $"From £{LowestPrice:N}" : $"£{Service.HighestPrice:N}";

        public bool Selected
        {
            get => Service.Selected;
            set
            {
                if (value == Service.Selected)
                    return;

                Service.Selected = value;
                OnPropertyChanged(nameof(Selected));
                if (!Selected)
                {
                    // The flag is cleared through the field, so no change event for it is raised
                    // here; ReevaluateState below raises ShowFollowOnServiceMessage instead.
                    _showFollowOnMessage = false;
                }
                // ReevaluateState raises Selected a second time, so listeners see two Selected
                // notifications per toggle.
                ReevaluateState();
            }
        }
        
        public ObservableCollection<StylistInformationViewModel> StylistInformationViewModels
        {
            get => _stylistInformationViewModels;
            // Replacing the collection does not move stylist subscriptions. Handlers stay on the
            // old items unless ClearStylistPropertyChange runs before the swap and
            // SetupStylistPropertyChange after it.
            set
            {
                if (value == _stylistInformationViewModels)
                    return;

                _stylistInformationViewModels = value;
                OnPropertyChanged(nameof(StylistInformationViewModels));
            }
        }

        public Color Color
        {
            get
            {
                // An unselected service is White. A selected service with follow-ons is Green if
                // any follow-on is selected and Amber otherwise; a follow-on list whose ids are
                // all missing from the repository also gives Amber.
                if (!Selected)
                    return Color.White;

                if (Service.HasFollowOnServices && Selected)
                {
                    var followOnServices = ServiceViewModelRepository.List(Service.FollowOnServiceIdsAsArray);
                    var anyFollowOnSelected = followOnServices.Any(x => x.Selected);
                    return anyFollowOnSelected ? ColourExtensions.Green : ColourExtensions.Amber;
                }

                // A selected service without follow-ons is Amber only while the follow-on message
                // is shown, and Green otherwise.
                return ShowFollowOnServiceMessage ? ColourExtensions.Amber : ColourExtensions.Green;
            }
        }
        
        public Color SelectedIconColor
        {
            get
            {
                // Unlike Color, an unselected service does not fall back to White here; it takes
                // Amber or Green from the follow-on message flag.
                if (!Service.HasFollowOnServices || !Selected)
                    return ShowFollowOnServiceMessage ? ColourExtensions.Amber : ColourExtensions.Green;

                var followOnServices = ServiceViewModelRepository.List(Service.FollowOnServiceIdsAsArray);
                var anyFollowOnSelected = followOnServices.Any(x => x.Selected);
                return anyFollowOnSelected ? ColourExtensions.Green : ColourExtensions.Amber;
            }
        }

        /// <summary>
        /// Raises every value that depends on selection so bindings re-read them. It is called
        /// after this service's Selected changes and, through ServiceCategoryViewModel, when one of
        /// its follow-on services changes.
        /// </summary>
        public void ReevaluateState()
        {
            OnPropertyChanged(nameof(Color));
            OnPropertyChanged(nameof(SelectedIconColor));
            OnPropertyChanged(nameof(Selected));
            OnPropertyChanged(nameof(ShouldShowFollowOnServices));
            OnPropertyChanged(nameof(ShowFollowOnServiceMessage));
        }

        public void ClearStylistPropertyChange()
        {
            foreach (var stylistInformationViewModel in StylistInformationViewModels)
            {
                stylistInformationViewModel.PropertyChanged -= StylistPropertyChanged;
            }
        }

        /// <summary>
        /// Each call adds another subscription, so calling it twice without
        /// ClearStylistPropertyChange makes StylistPropertyChanged run twice per stylist change.
        /// </summary>
        public void SetupStylistPropertyChange()
        {
            foreach (var stylistInformationViewModel in StylistInformationViewModels)
            {
                stylistInformationViewModel.PropertyChanged += StylistPropertyChanged;
            }
        }

        /// <summary>
        /// Only a stylist's Selected change is acted on; it refreshes the counts and Summary, then
        /// forwards Selected with this service as sender.
        /// </summary>
        public void StylistPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(StylistInformationViewModel.Selected)))
            {
                OnPropertyChanged(nameof(HasSelectedStylists));
                OnPropertyChanged(nameof(StylistCount));
                OnPropertyChanged(nameof(SelectedStylistCount));
                OnPropertyChanged(nameof(Summary));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(e.PropertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
