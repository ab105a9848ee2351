/*
 * View cell that carries a bindable highlight colour for its selected state. The cell only stores
 * the value, which defaults to Color.Default.
 */
using Xamarin.Forms;

namespace NorraRia.Mobile.Classes.Controls
{
    public class StandardViewCell :ViewCell
    {
        /// <summary>
        /// Registered under its property name so bindings and styles can target it.
        /// </summary>
        public static readonly BindableProperty SelectedBackgroundColorProperty = BindableProperty.Create("SelectedBackgroundColor", typeof(Color), typeof(StandardViewCell), Color.Default);

        public Color SelectedBackgroundColor
        {
            get { return (Color)GetValue(SelectedBackgroundColorProperty); }
            set { SetValue(SelectedBackgroundColorProperty, value); }
        }
    }
}
