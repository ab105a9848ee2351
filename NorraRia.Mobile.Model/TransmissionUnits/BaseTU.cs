/*
 * Abstract base holding the fields shared by the responses that derive from it: client id, status
 * with an error message, skin-test dates, and flags for colour history and price display.
 */
using System;

namespace NorraRia.Mobile.Model.TransmissionUnits
{
    public abstract class BaseTU
    {
        public int ClientId { get; set; }

        public Status Status { get; set; }
        public string ErrorMessage { get; set; }
        public bool HasHadColourService { get; set; }
        public DateTime? NextSkinTestWarning { get; set; }
        public DateTime? LastSkinTest { get; set; }
        public bool ShowPrices { get; set; }
    }
}
