/*
 * A label preset to the platform icon font, optionally with the given icon string as its Text.
 */
using Xamarin.Forms;

namespace NorraRia.Mobile.Classes
{
    public class FontAwesomeIcon : Label
    {
        /// <summary>
        /// Platform-specific name of the solid icon face: Android gets a short file-style name and
        /// every other platform the iOS-style face name. This differs from the FontFamily string
        /// the constructors set.
        /// </summary>
        public static string Typeface
        {
            get
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        return "fa-solid-900";
                    default:
                        return "FontAwesome5Free-Solid";
                }
            }
        }

        public FontAwesomeIcon()
        {
            FontFamily = FontExtensions.GetFontawesomeFont();
        }

        public FontAwesomeIcon(string fontAwesomeIcon = null)
        {
            FontFamily = FontExtensions.GetFontawesomeFont();
            Text = fontAwesomeIcon;
        }
    }
}
