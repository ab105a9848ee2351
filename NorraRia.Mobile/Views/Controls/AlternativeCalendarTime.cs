/*
 * Wraps one calendar time slot as a single green button. Its text comes from the slot's
 * "TimeAsString" binding, and tapping it runs the slot's "SelectTimeCommand". The button is sized
 * 60 units on Android and 30 elsewhere.
 */
using Xamarin.Forms;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Core.Extensions;

namespace NorraRia.Mobile.Views.Controls
{
    public class AlternativeCalendarTime : ContentView
    {
        public CalendarTime CalendarTime;

        public AlternativeCalendarTime(CalendarTime calendarTime)
        {
            CalendarTime = calendarTime;

            // The two bindings below resolve against this object, so it must be set before or
            // alongside them.
            BindingContext = CalendarTime;

            var button = new Button
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                WidthRequest = Device.RuntimePlatform == "Android" ? 60 : 30,
                HeightRequest = Device.RuntimePlatform == "Android" ? 60 : 30,
                Margin = new Thickness(3, 3, 3, 3),
                FontAttributes = FontAttributes.Bold,
                Padding = new Thickness(3,6,3,6),
                CornerRadius = 5,
                TextColor = Color.White,
                BackgroundColor = ColourExtensions.Green,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                MinimumHeightRequest = Device.RuntimePlatform == "Android" ? 60 : 30
            };

            button.SetBinding(Button.TextProperty, "TimeAsString");
            button.SetBinding(Button.CommandProperty, "SelectTimeCommand");

            Content = button;
        }

    }
}
