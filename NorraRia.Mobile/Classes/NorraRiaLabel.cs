using Xamarin.Forms;

namespace NorraRia.Mobile.Classes
{
    /// <summary>
    /// A label in the app's font.
    /// </summary>
    public class NorraRiaLabel : Label
    {
        public NorraRiaLabel()
        {
            FontFamily = FontExtensions.GetMontserratRegularFont();
        }
    }
}
