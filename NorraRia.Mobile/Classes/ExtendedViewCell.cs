/*
 * A list cell that adds one bindable property: a selected background colour, bound one-way and
 * defaulting to Color.Default, which the cell itself only stores.
 */
using Xamarin.Forms;

namespace NorraRia.Mobile.Classes
{
    public class ExtendedViewCell : ViewCell
    {
        public Color SelectedBackgroundColor
        {
            get { return (Color)GetValue(SelectedBackgroundColorProperty); }
            set { SetValue(SelectedBackgroundColorProperty, value); }
        }

        public static readonly BindableProperty SelectedBackgroundColorProperty = BindableProperty.Create("SelectedBackgroundColor", typeof(Color), typeof(ExtendedViewCell), Color.Default, BindingMode.OneWay, null);
    }
}
