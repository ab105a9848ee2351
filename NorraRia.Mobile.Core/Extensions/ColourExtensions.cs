/*
 * Each colour is a static getter that calls Color.FromHex on every read instead of keeping a
 * stored value. A six-digit hex string gives a fully opaque colour, and no property has setters or
 * state.
 */
using Xamarin.Forms;

namespace NorraRia.Mobile.Core.Extensions
{
    /// <summary>
    /// The app's palette.
    /// </summary>
    public static class ColourExtensions
    {
        public static Color ActivityIndicatorColor => Color.FromHex("#9D9C9D");
        public static Color Amber => Color.FromHex("#FFBF00");
        public static Color Background => Color.FromHex("#F2F2F2");
        public static Color DarkTextColour => Color.FromHex("#333333");
        public static Color Green => Color.FromHex("#4CAF50");
        /// <summary>
        /// This is the same grey as ActivityIndicatorColor, held as a separate string, so changing
        /// one leaves the other as it is.
        /// </summary>
        public static Color LightTextColour => Color.FromHex("#9D9C9D");
        public static Color OpeningHoursColour => Color.FromHex("#666666");
        public static Color Red => Color.FromHex("#D32F2F");
        public static Color SeparatorColour => Color.FromHex("#DDDDDD");
        public static Color TextColour => Color.FromHex("#555555");
        public static Color UnselectedColour => Color.FromHex("#CCCCCC");
    }
}
