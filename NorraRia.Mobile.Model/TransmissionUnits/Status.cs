/*
 * Gives the general outcomes an operation can report about a client.
 */
namespace NorraRia.Mobile.Model.TransmissionUnits
{
    public enum Status
    {
        Success,
        Failure,
        ClientRecordNotFound,
        ClientDisabled
    }
}
