/*
 * A button preset to the platform icon font. The second constructor also sets Text to the given
 * icon string, which may be null.
 */
using Xamarin.Forms;

namespace NorraRia.Mobile.Classes
{
    public class FontAwesomeButton : Button
    {
        public FontAwesomeButton()
        {
            FontFamily = FontExtensions.GetFontawesomeFont();
        }

        public FontAwesomeButton(string fontAwesomeIcon = null)
        {
            FontFamily = FontExtensions.GetFontawesomeFont();
            Text = fontAwesomeIcon;
        }
    }
}
