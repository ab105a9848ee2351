/*
 * Works out a one-line opening-hours text for today from a week of OpeningTimeVM entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorraRia.Mobile.Model.TransmissionUnits
{
    public class OpeningTimeListVM
    {
        public List<OpeningTimeVM> OpeningTimes { get; set; }

        public string TodaysOpeningTime
        {
            get
            {
                // OpeningTimes must not be null. The current day comes from the device's local
                // clock, and .NET numbers it Sunday 0 to Saturday 6; if two entries share a day,
                // the first one wins.
                var openingTime = this.OpeningTimes.FirstOrDefault(x => x.DayOfWeek == (int)DateTime.Now.DayOfWeek);
                if (openingTime == null)
                    return "Closed";

                // Equal open and close times mean closed, the same rule IsOpen uses; otherwise
                // 9:00 and 17:30 show as "09:00 - 17:30".
                return openingTime.Open != openingTime.Close
                    ? openingTime.Open.ToString("hh\\:mm") + " - " + openingTime.Close.ToString("hh\\:mm")
                    : "Closed";
            }
        }
    }
}
