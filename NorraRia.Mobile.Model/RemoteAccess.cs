/*
 * Plain data pairing a customer id and salon name with an access code.
 */
namespace NorraRia.Mobile.Model
{
    public class RemoteAccess
    {
        public int CustomerId { get; set; }
        public string SalonName { get; set; }
        public string RemoteAccessCode { get; set; }
    }
}
