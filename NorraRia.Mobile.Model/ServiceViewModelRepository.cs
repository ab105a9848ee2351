/*
 * Keeps one shared, process-wide list of ServiceViewModel objects so that services from different
 * categories can find each other by id. ServiceCategoryViewModel adds to it, and the view models
 * query it on every read.
 */
using System.Collections.Generic;
using System.Linq;

namespace NorraRia.Mobile.Model
{
    public static class ServiceViewModelRepository
    {
        private static readonly List<ServiceViewModel> _serviceViewModels = new List<ServiceViewModel>();

        /// <summary>
        /// Returns the first match by ServiceId, or null when none matches.
        /// </summary>
        public static ServiceViewModel Get(int serviceId)
        {
            return _serviceViewModels.FirstOrDefault(x => x.ServiceId.Equals(serviceId));
        }

        public static void Clear()
        {
            _serviceViewModels.Clear();
        }

        /// <summary>
        /// Stamps each service with the category's id before adding it; List(int serviceCategoryId)
        /// depends on this stamp.
        /// </summary>
        public static void Add(ServiceCategoryViewModel serviceCategoryViewModel, List<ServiceViewModel> serviceViewModels)
        {
            foreach (var serviceViewModel in serviceViewModels)
            {
                serviceViewModel.Service.ServiceCategoryId = serviceCategoryViewModel.ServiceCategoryId;
                _serviceViewModels.Add(serviceViewModel);
            }
        }

        /// <summary>
        /// Returns the live list itself, so any change a caller makes to it changes the repository.
        /// </summary>
        public static List<ServiceViewModel> List()
        {
            return _serviceViewModels;
        }

        public static List<ServiceViewModel> ListParentServices(int serviceId)
        {
            return _serviceViewModels
                .Where(x =>
                    x.Service.HasFollowOnServices &&
                    x.Service.FollowOnServiceIdsAsArray.Any(y => y.Equals(serviceId)))
                .ToList();
        }

        /// <summary>
        /// Keeps the order of the given ids and drops ids with no match.
        /// </summary>
        public static List<ServiceViewModel> List(int[] followOnServiceIds)
        {
            return followOnServiceIds.Select(Get).Where(x => x != null).ToList();
        }

        public static List<ServiceViewModel> List(int serviceCategoryId)
        {
            return _serviceViewModels.Where(x => x.Service.ServiceCategoryId.Equals(serviceCategoryId)).ToList();
        }
    }
}
