/*
 * Holds one gender option as an id and a display name.
 */
namespace NorraRia.Mobile.Model.TransmissionUnits
{
    public class GenderTU
    {
        public int GenderID { get; set; }
        public string GenderName { get; set; }
    }
}
