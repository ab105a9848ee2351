/*
 * Overrides each CustomSettings value with a constant. The assembly-level Dependency attribute is
 * what registers the class with DependencyService.
 */
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Model;
using Xamarin.Forms;

[assembly: Dependency(typeof(NorraRiaCustomSettings))]

namespace NorraRia.Mobile.Classes
{
    /// <summary>
    /// This build's settings, which App reads through DependencyService.
    /// </summary>
    public class NorraRiaCustomSettings : CustomSettings
    {
        public override string AppName => "NorraRia";
        public override string OnlinebookingIdentifier => "norraria";
        public override string DraroNixUrl => "";
        public override string FirebaseApiKey => "";
        public override string FirebaseAppId => "";
        public override int IconSize => 100;
        public override bool RoundLogo => true;
        public override LayoutOptions IconPosition => LayoutOptions.Center;
        /// <summary>
        /// Thickness takes left, top, right and bottom, so only a 20-unit top margin is set.
        /// </summary>
        public override Thickness IconMargin => new Thickness(0, 20, 0, 0);
        public override bool HasFixedBackgroundImageHeight => false;
        public override int BackgroundImageHeight => 0;
    }
}
