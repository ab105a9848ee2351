/*
 * A framed block of body text, fixed at construction from the optional text argument and shown in
 * a white rounded frame with a light border.
 */
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Core.Extensions;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace NorraRia.Mobile.Views.Controls
{
    public class Introduction : ContentView

    {

        /// <summary>
        /// Holds the text set in the constructor; nothing else in the class changes it.
        /// </summary>
        private Label _bindableLabel { get; }

        public string TitleText { get; set; }


        public Introduction(string text = "")
        {

            _bindableLabel = new Label
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColourExtensions.TextColour,
                Margin = new Thickness(5, 5, 5, 5),
                Text = text
            };


            // Margins of 15 on the top and sides and 0 at the bottom space the box only from what
            // is above and beside it; the 1-unit padding shows the border.
            var frame = new Frame
            {
                Padding = new Thickness(1, 1, 1, 1),
                Margin = new Thickness(15, 15, 15, 0),
                CornerRadius = 5,
                BackgroundColor = Color.White,
                BorderColor = ColourExtensions.LightTextColour,
                HasShadow = false,
                Content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = {_bindableLabel}
                },
            };

            Content = frame;



        }


    }
}
