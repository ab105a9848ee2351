/*
 * Carries an Id string and an integer ExpiresAt value, with no behaviour of its own.
 */
namespace NorraRia.Mobile.Model.TransmissionUnits
{
    public class AccessTokenTU
    {
        public string Id { get; set; }

        public int ExpiresAt { get; set; }
    }
}
