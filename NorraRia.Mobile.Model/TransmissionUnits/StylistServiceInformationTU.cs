/*
 * Holds one stylist's price, timings, diary position and availability windows for a service.
 */
using System.Collections.Generic;

namespace NorraRia.Mobile.Model.TransmissionUnits
{
    public class StylistServiceInformationTU
    {
        public int StylistId { get; set; }
        public string KnownAs { get; set; }
        public decimal Price { get; set; }
        public int MinutesToComplete { get; set; }
        public int MinutesToProcess { get; set; }
        /// <summary>
        /// Adds working time and processing time, so 45 plus 30 gives 75 minutes.
        /// </summary>
        public int TotalTime => MinutesToComplete + MinutesToProcess;
        public int DiaryPosition { get; set; }
        public List<UsuableAvailability> UsuableAvailability { get; set; }
        public bool Selected { get; set; }
    }
}
