/*
 * A BoxView drawn as a line one unit high that stretches across its parent's width, in the
 * palette's separator grey.
 */
using NorraRia.Mobile.Core.Extensions;
using Xamarin.Forms;

namespace NorraRia.Mobile.Classes
{
    /// <summary>
    /// A thin line between sections.
    /// </summary>
    public class Separator : BoxView
    {
        public Separator()
        {
            HeightRequest = 1;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            Color = ColourExtensions.SeparatorColour;
        }
    }
}
