/*
 * Holds one title option as an id and a display name.
 */
namespace NorraRia.Mobile.Model.TransmissionUnits
{
    public class HonorificTU
    {
        public int HonorificID { get; set; }
        public string HonorificName { get; set; }
    }
}
