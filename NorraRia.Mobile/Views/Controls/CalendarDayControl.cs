/*
 * Wraps one CalendarDay in a single button whose text, colours, enabled state, visibility and tap
 * command all come from bindings to that day object. Hide and Show only fade the control's opacity
 * over 300 ms and leave the bound visibility untouched.
 */
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Model;
using Xamarin.Forms;

namespace NorraRia.Mobile.Views.Controls
{
    public class CalendarDayControl : ContentView
    {
        /// <summary>
        /// The same object that is used as the BindingContext.
        /// </summary>
        public CalendarDay CalendarDay;

        public CalendarDayControl(CalendarDay calendarDay)
        {
            CalendarDay = calendarDay;
            BindingContext = CalendarDay;

            var dayButton = new Button
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                HeightRequest = 100,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(3, 3, 3, 3),
                Padding = new Thickness(3, 3, 3, 3),
                CornerRadius = 5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            dayButton.SetBinding(Button.TextProperty, "Text");
            // When a day is not selectable, the button is disabled, so its SelectDateCommand
            // cannot be fired by a tap.
            dayButton.SetBinding(IsEnabledProperty, "IsSelectable");
            dayButton.SetBinding(Button.TextColorProperty, "TextColour");
            dayButton.SetBinding(BackgroundColorProperty, "BackgroundColour");
            dayButton.SetBinding(Button.CommandProperty, "SelectDateCommand");
            dayButton.SetBinding(IsVisibleProperty, "IsVisible");
            Content = dayButton;

        }

        /// <summary>
        /// The FadeTo task is not awaited, so this returns before the fade ends, and the control
        /// keeps its place in the layout.
        /// </summary>
        public void Hide()
        {
            this.FadeTo(0, 300);
        }

        public void Show()
        {
            this.FadeTo(1, 300);
        }


    }
}
