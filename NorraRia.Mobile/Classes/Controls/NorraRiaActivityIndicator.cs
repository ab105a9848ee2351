/*
 * Activity indicator that spins and shows from construction, coloured with the shared app colour
 * and centred within the space its layout gives it.
 */
using NorraRia.Mobile.Core.Extensions;
using Xamarin.Forms;

namespace NorraRia.Mobile.Classes.Controls
{
    public class NorraRiaActivityIndicator : ActivityIndicator
    {
        public NorraRiaActivityIndicator()
        {
            IsRunning = true;
            IsVisible = true;
            Color = ColourExtensions.ActivityIndicatorColor;
            HorizontalOptions = LayoutOptions.CenterAndExpand;
            VerticalOptions = LayoutOptions.CenterAndExpand;
        }
    }
}
