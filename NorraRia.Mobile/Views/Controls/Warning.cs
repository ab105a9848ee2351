/*
 * A coloured banner with white text inside a frame whose border and background both use the given
 * colour. Its text starts from the constructor argument and is then driven by WarningTextProperty.
 */
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Core.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace NorraRia.Mobile.Views.Controls
{
    public class Warning : ContentView

    {

        private Label _bindableLabel { get; }

        public string TitleText
        {
            get => (string) GetValue(WarningTextProperty);
            set => SetValue(WarningTextProperty, value);
        }


     
        /// <summary>
        /// Registered under the name TitleText, so TitleText and this field refer to the same
        /// bindable value; the callback runs only on a change from the default empty string.
        /// </summary>
        public static readonly BindableProperty WarningTextProperty = BindableProperty.Create
        (
            nameof(TitleText),
            typeof(string),
            typeof(Warning),
            "",
            BindingMode.TwoWay,
            propertyChanged: TitleTextPropertyChanged
        );

        private static void TitleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var warning = (Warning)bindable;

            // Null clears the label rather than hiding the banner.
            warning._bindableLabel.Text = newValue != null ? newValue.ToString() : string.Empty;

        }

       

        public Warning(Color borderColor, string text = "")
        {

            // Built before SetBinding below because the change callback writes to this label.
            _bindableLabel = new Label
            {

                FontFamily = FontExtensions.GetMontserratRegularFont(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.White,
                Margin = new Thickness(5, 5, 5, 5),
                Text = text
            };

            // This binding can replace the constructor text once the warning's binding context
            // provides TitleText.
            this.SetBinding(WarningTextProperty, nameof(TitleText));

            var frame = new Frame
            {
                Padding = new Thickness(1, 1, 1, 1),
                Margin = new Thickness(15, 15, 15, 0),
                CornerRadius = 5,
                BackgroundColor = borderColor,
                BorderColor = borderColor,
                HasShadow = false,
                Content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = {_bindableLabel}
                }
            };


            Content = frame;

        }

    }



}
