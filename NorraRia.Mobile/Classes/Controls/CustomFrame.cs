/*
 * Frame subclass that forces the built-in corner rounding to zero and keeps its own bindable
 * per-corner CornerRadius value.
 */
using Xamarin.Forms;

namespace NorraRia.Mobile.Classes.Controls
{
    public class CustomFrame :Frame
    {
        public CustomFrame()
        {
            base.CornerRadius = 0;
        }

        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create("CustomFrame", typeof(CornerRadius), typeof(CustomFrame), null);
            
        /// <summary>
        /// Hides the inherited float radius. Setting this never changes the base value, which the
        /// constructor leaves at zero.
        /// </summary>
        public new CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

    }
}
