/*
 * A white rounded frame holding a scrollable label, so long messages scroll inside the frame. Text
 * reads and writes the label directly, while changes to TextProperty are forwarded into Text by
 * the callback.
 */
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Core.Extensions;
using Xamarin.Forms;

namespace NorraRia.Mobile.Views.Controls
{
    public class MessageWithFrame : Frame
    {
        private readonly Label _label;

        public static readonly BindableProperty TextProperty = BindableProperty.Create
        (
        nameof(Text),
        typeof(string),
        typeof(MessageWithFrame),
        "",
        BindingMode.TwoWay,
        propertyChanged: TextPropertyChanged
        );


        private static void TextPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var messageWithFrame = (MessageWithFrame)bindable;

            
            // A null bound value is shown as the literal placeholder "TO BE ENTERED" instead of
            // blank.
            messageWithFrame.Text = newvalue != null ? newvalue.ToString() : "TO BE ENTERED";


        }


      public MessageWithFrame(string message)
        {
            _label = new Label
            {
                Text = message,
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColourExtensions.TextColour
            };


            CornerRadius = 5;
            BackgroundColor = Color.White;
            HasShadow = false;
            Padding = new Thickness(10, 10, 10, 10);
            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Children = { _label }
                }
            };


        }

        /// <summary>
        /// Backed by the label, not by TextProperty, so setting Text in code neither changes the
        /// bindable value nor runs its callback; an unchanged value returns early.
        /// </summary>
        public string Text
        {
            get => _label.Text;
            set
            {
                if (_label.Text.Equals(value))
                    return;

                _label.Text = value;
            }
        }

    }
}
