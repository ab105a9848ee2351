/*
 * Salon profile as plain settable data: contact details, address, logo, social links, online
 * booking switches and deposit rules. Opening times are held both as seven per-day strings and as
 * an OpeningTimeList. GetOpeningTime formats one day's hours from OpeningTimeList only. It never
 * reads the per-day strings.
 */
using System;
using System.Linq;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.Model.TransmissionUnits;
using SQLite;

namespace NorraRia.Mobile.Model
{
    public class Salon
    {
        /// <summary>
        /// Declared in order, so the underlying values are 0, 1 and 2.
        /// </summary>
        public enum OnlineBookingDepositsWhoShouldPay
        {
            NoOne,
            FirstTimeBooking,
            Everyone
        }

        public OpeningTimeListVM OpeningTimeList { get; set; }

        public int CustomerId { get; set; }
        public string SalonName { get; set; }
        public string Website { get; set; }
        public string EmailAddress { get; set; }
        public string SmsNumber { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Town { get; set; }
        public string Postcode { get; set; }
        public string SalonNumber { get; set; }
        public string FullAddress { get; set; }
        public byte[] Logo { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }

        public string Facebook { get; set; }
        public string Twitter { get; set; }
        public string GooglePlus { get; set; }
        public string Instagram { get; set; }
        public string Pinterest { get; set; }

        public string About { get; set; }

        public bool Enabled { get; set; }
        public bool BackgroundExists { get; set; }
        public bool LogoExists { get; set; }

        public string LogoAsString { get; set; }
        public bool IgnoreHasHadColourService { get; set; }
        public bool EnableOnlineBookingMobileOnly { get; set; }
        public string CustomOnlineBookingMessage { get; set; }


        public string SundayOpeningTimes { get; set; }
        public string MondayOpeningTimes { get; set; }
        public string TuesdayOpeningTimes { get; set; }
        public string WednesdayOpeningTimes { get; set; }
        public string ThursdayOpeningTimes { get; set; }
        public string FridayOpeningTimes { get; set; }
        public string SaturdayOpeningTimes { get; set; }

        public bool EnableOnlineBookingDeposits { get; set; }
        public OnlineBookingDepositsWhoShouldPay WhoShouldPayDeposits { get; set; }

        public bool DisableOnlineBooking { get; set; }
        public string OnlineBookingDisabledMessage { get; set; }

        public string GetOpeningTime(DayOfWeek dayOfWeek)
        {
            // Casting DayOfWeek gives Sunday as 0 through Saturday as 6, so stored entries must
            // use the same numbering. A null OpeningTimeList yields null here, which falls through
            // to "Closed".
            var openingTime = OpeningTimeList?.OpeningTimes.FirstOrDefault(x => x.DayOfWeek.Equals((int) dayOfWeek));

            // A missing day or a day marked not open both give "Closed". Otherwise the result is
            // the opening and closing times joined by " - ".
            if (openingTime != null && openingTime.IsOpen)
            {
                return $"{openingTime.Open.OutputTime(true)} - {openingTime.Close.OutputTime(true)}";
            }

            return "Closed";
        }
    }
}
