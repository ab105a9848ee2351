/*
 * Wrapper that carries a list of salons as one object.
 */
using System.Collections.Generic;

namespace NorraRia.Mobile.Model
{
    public class SalonList
    {
        public List<Salon> Salons { get; set; }
    }
}
