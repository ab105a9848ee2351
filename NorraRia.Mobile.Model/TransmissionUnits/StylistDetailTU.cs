namespace NorraRia.Mobile.Model.TransmissionUnits
{
    /// <summary>
    /// A team member of the salon, in diary order.
    /// </summary>
    public class StylistDetailTU
    {
        public int StylistId { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string KnownAs { get; set; }
        public string StylistLevel { get; set; }
        public int DiaryPosition { get; set; }
    }
}
