/*
 * Describes one bookable service with its price range, the stylists who offer it, its deposit
 * settings and any follow-on services. Follow-on ids arrive as one string, and
 * FollowOnServiceIdsAsArray turns that string into integers. UsuableAvailability is a time window
 * with a duration, and stylist records hold a list of them.
 */
using NorraRia.Mobile.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorraRia.Mobile.Model.TransmissionUnits
{
    public class ServiceTU
    {
        public int ServiceId { get; set; }
        public int ServiceCategoryId { get; set; }
        public string ServiceName { get; set; }
        public string FollowOnServiceMessage { get; set; }
        public string ServiceOnlineDescription { get; set; }
        public decimal LowestPrice { get; set; }
        public decimal HighestPrice { get; set; }
        public List<StylistServiceInformationTU> Stylists { get; set; }
        public bool Selected { get; set; }
        public int OnlineBookingOrder { get; set; }
        public string FollowOnServiceIds { get; set; }

        public bool HasFollowOnServices => !string.IsNullOrEmpty(FollowOnServiceIds);

        /// <summary>
        /// Makes a new array on every call: null or empty text gives an empty array, "5" gives [5],
        /// and "12,0,7" gives [12, 7]. Only ids that parse to a value above zero are kept.
        /// </summary>
        public int[] FollowOnServiceIdsAsArray
        {
            get
            {
                var resultList = new List<int>();

                if(!HasFollowOnServices)
                {
                    return resultList.ToArray();
                }

                // Text without a comma is read as a single id.
                var isListOfIds = FollowOnServiceIds.Contains(",");

                if(isListOfIds)
                {
                    var idsAsString = FollowOnServiceIds.Split(',');

                    resultList.AddRange(idsAsString.Select(id => id.ParseInt()).Where(idAsInt => idAsInt > 0));
                }
                else
                {
                    var idAsInt = FollowOnServiceIds.ParseInt();
                    
                    if (idAsInt > 0)
                    {
                        resultList.Add(idAsInt);
                    }
                }

                return resultList.ToArray();
            }
        }
        public bool EnableOnlineBookingDesposit { get; set; }
        public bool OverrideStandardDepositRate { get; set; }
        /// <summary>
        /// CalculateDeposits only uses this when OnlineBookingDepositWholePounds is zero or less.
        /// </summary>
        public int OnlineBookingDepositPercentage { get; set; }
        public int OnlineBookingDepositWholePounds { get; set; }
    }

    public class UsuableAvailability
    {
        public DateTime AvailableFrom { get; set; }
        public DateTime AvailableTo { get; set; }
        public int Duration { get; set; }
    }
}
