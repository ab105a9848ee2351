/*
 * Presents one service category to bound UI. It wraps a ServiceCategoryTU, builds a
 * ServiceViewModel for each of the category's services and registers them in the static
 * ServiceViewModelRepository. Whenever counts or summaries are asked for, it reads those services
 * back from the repository by category id. The simple properties write straight through to the
 * wrapped unit and raise a change event only when the value differs. ServicePropertyChanged reacts
 * to a service's Selected change: it refreshes parent services that list that service as a
 * follow-on, then re-raises this category's selection counts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using NorraRia.Mobile.Core;
using NorraRia.Mobile.Model.TransmissionUnits;

namespace NorraRia.Mobile.Model
{
    public class ServiceCategoryViewModel : INotifyPropertyChanged
    {
        private bool _expanded;

        /// <summary>
        /// Stylist details are passed on to every ServiceViewModel so each one can copy stylist
        /// levels onto its own stylists.
        /// </summary>
        public ServiceCategoryViewModel(ServiceCategoryTU serviceCategoryTU, bool showPrices,
            List<StylistDetailViewModel> stylistDetailViewModels, bool expanded = false)
        {
            _expanded = expanded;
            // ServiceCategory must be set before the Add call, because Add reads ServiceCategoryId
            // through it to stamp each new service with this category's id.
            ServiceCategory = serviceCategoryTU;
            // Each construction appends to the shared repository, so building the same category
            // twice without ServiceViewModelRepository.Clear leaves both sets of services listed
            // under its id.
            ServiceViewModelRepository.Add(this, ServiceCategory.Services
                .Select(x => new ServiceViewModel(x, showPrices, stylistDetailViewModels))
                .ToList());
        }

        public ServiceCategoryTU ServiceCategory { get; }

        /// <summary>
        /// Returns one of two fixed strings depending on Expanded; the Expanded setter raises this
        /// property's change so bindings refresh it.
        /// </summary>
        public string StateIcon => Expanded ? "\uF106" : "\uF107";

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
                OnPropertyChanged(nameof(Summary));
            }
        }

        /// <summary>
        /// Example: with 5 services of which 2 are selected this gives "2 selected"; with none
        /// selected it gives "5 services".
        /// </summary>
        public string Summary => HasServiceSelected
            ? $"{ServiceViewModels.Count(x => x.Selected)} selected"
            : $"{ServiceViewModels.Count} services";


        /// <summary>
        /// Not cached: each read filters the whole repository again and returns a new list, so it
        /// reflects services added or cleared since the last read.
        /// </summary>
        public List<ServiceViewModel> ServiceViewModels => ServiceViewModelRepository.List(ServiceCategory.ServiceCategoryId);

        public int ServiceCategoryId
        {
            get => ServiceCategory.ServiceCategoryId;
            set
            {
                if (value == ServiceCategory.ServiceCategoryId)
                    return;

                ServiceCategory.ServiceCategoryId = value;
                OnPropertyChanged(nameof(ServiceCategoryId));
            }
        }

        public int ServicesSelected => ServiceViewModels.Count(x => x.Selected);

        public string ServiceCategoryName
        {
            get => ServiceCategory.ServiceCategoryName;
            set
            {
                if (value == ServiceCategory.ServiceCategoryName)
                    return;

                ServiceCategory.ServiceCategoryName = value;
                OnPropertyChanged(nameof(ServiceCategoryName));
            }
        }

        public bool IsCutServiceCategory
        {
            get => ServiceCategory.IsCutServiceCategory;
            set
            {
                if (value == ServiceCategory.IsCutServiceCategory)
                    return;

                ServiceCategory.IsCutServiceCategory = value;
                OnPropertyChanged(nameof(IsCutServiceCategory));
            }
        }

        public bool IsColourServiceCategory
        {
            get => ServiceCategory.IsColourServiceCategory;
            set
            {
                if (value == ServiceCategory.IsColourServiceCategory)
                    return;

                ServiceCategory.IsColourServiceCategory = value;
                OnPropertyChanged(nameof(IsColourServiceCategory));
            }
        }

        public bool ForceFollowOnService
        {
            get => ServiceCategory.ForceFollowOnService;
            set
            {
                if (value == ServiceCategory.ForceFollowOnService)
                    return;

                ServiceCategory.ForceFollowOnService = value;
                OnPropertyChanged(nameof(ForceFollowOnService));
            }
        }

        public bool OnlineBookingSpacer
        {
            get => ServiceCategory.OnlineBookingSpacer;
            set
            {
                if (value == ServiceCategory.OnlineBookingSpacer)
                    return;

                ServiceCategory.OnlineBookingSpacer = value;
                OnPropertyChanged(nameof(OnlineBookingSpacer));
            }
        }


        public bool HasServiceSelected => ServiceViewModels.Any(x => x.Selected);

        /// <summary>
        /// A PropertyChangedEventArgs with a null name tells listeners that every property may have
        /// changed.
        /// </summary>
        public void RaiseAllProperties()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Written as a handler for ServiceViewModel change events; only Selected is acted on, and
        /// every other property name is ignored.
        /// </summary>
        public void ServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(ServiceViewModel.Selected)))
            {
                var serviceViewModelFollowedByOtherServices = sender as ServiceViewModel;
                if (serviceViewModelFollowedByOtherServices != null)
                {
                    Console.WriteLine(serviceViewModelFollowedByOtherServices.ServiceName + ": Selected changed");
                    // Parents are services whose follow-on ids include this one. Their Color and
                    // SelectedIconColor depend on whether any follow-on is selected, so they must
                    // re-raise those values.
                    foreach (var svm in ServiceViewModelRepository.ListParentServices(serviceViewModelFollowedByOtherServices.ServiceId))
                    {
                        svm.ReevaluateState();
                    }
                }

                OnPropertyChanged(nameof(HasServiceSelected));
                OnPropertyChanged(nameof(ServicesSelected));
                OnPropertyChanged(nameof(Summary));
                // Forwards the Selected change with the category as sender, so listeners of the
                // category learn that a contained service changed.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(e.PropertyName));
            }
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
