/*
 * Maps each of three fonts to the FontFamily string the current platform expects. On iOS that is
 * the font's face name. On Android it is the asset file name, a '#', then the family name, which
 * is how Xamarin.Forms reads Android font references. Platforms other than iOS and Android get an
 * empty string.
 */
using Xamarin.Forms;

namespace NorraRia.Mobile.Classes
{
    public static class FontExtensions
    {
        public static string GetFontawesomeFont()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return "FontAwesome5Free-Solid";
                case Device.Android:
                    return "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
                default:
                    return "";
            }
        }

        public static string GetMontserratRegularFont()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return "Montserrat-Regular";
                case Device.Android:
                    return "Montserrat-Regular.otf#Montserrat-Regular";
                default:
                    return "";
            }
        }

        public static string GetMontserratSemiBoldFont()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return "Montserrat-SemiBold";
                case Device.Android:
                    return "Montserrat-SemiBold.otf#Montserrat-SemiBold";
                default:
                    return "";
            }
        }
    }
}
