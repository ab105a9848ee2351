/*
 * Wraps a list of salons.
 */
using System.Collections.Generic;

namespace NorraRia.Mobile.Model.TransmissionUnits
{
    public class SalonListVM
    {
        public List<Salon> Salons { get; set; }
    }
}
