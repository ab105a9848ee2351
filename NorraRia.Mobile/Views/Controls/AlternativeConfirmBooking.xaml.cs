/*
 * Builds a read-only confirmation card from a BookingTU: the booking's long date, then a grid
 * giving each booked service two rows, with the start time and service name on the first and the
 * stylist on the second. BindingContext is set first because the ViewModel property casts it, and
 * every label reads through ViewModel. A null BookingServices list leaves the grid empty, so only
 * the date shows. The card sets no border binding and has no buttons, and its frame adds a 10-unit
 * top margin.
 */
using Xamarin.Forms;
using NorraRia.Mobile.Model.TransmissionUnits;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.Classes;

namespace NorraRia.Mobile.Views.Controls
{
    public class AlternativeConfirmBooking : ContentView
    {
        public AlternativeConfirmBooking(BookingTU booking)
        {
            // Must precede the dateLabel construction, which reads ViewModel.BookingDate through
            // this context.
            BindingContext = booking;

            var dateLabel = new Label
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                Text = ViewModel.BookingDate.ToLongDateString(),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColourExtensions.LightTextColour
            };

            // Column spacing is 0 here, so the 35-unit time column sits flush against the service
            // text; the first row is weighted 15*.
            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = new GridLength(35) },
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = new GridLength(15, GridUnitType.Star) },
                    },
            };

            // Row cursor advanced twice per service; for three services the last stylist line
            // lands on row 5.
            var i = 0;

            // Guards the loop, since enumerating a null list would throw; with no services the
            // grid keeps only its declared row.
            if (ViewModel.BookingServices != null)
            {
                foreach (var bookingService in ViewModel.BookingServices)
                {
                    grid.Children.Add(new Label
                    {
                        FontFamily = FontExtensions.GetMontserratRegularFont(),
                        Text = bookingService.BookingServiceStartTime.OutputTime(true),
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                        TextColor = ColourExtensions.TextColour
                    }, 0, i);

                    grid.Children.Add(new Label
                    {
                        FontFamily = FontExtensions.GetMontserratRegularFont(),
                        Text = bookingService.ServiceName,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                        TextColor = ColourExtensions.TextColour
                    }, 1, i);

                    // Moves down so the stylist label sits beneath the service name, leaving
                    // column 0 of that row blank.
                    i++;

                    grid.Children.Add(new Label
                    {
                        FontFamily = FontExtensions.GetMontserratRegularFont(),
                        Text = $"with {bookingService.StylistName}",
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        TextColor = ColourExtensions.LightTextColour
                    }, 1, i);

                    i++;
                }

            }

            // The 10-unit top and bottom margins space this card from surrounding content.
            var frame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 5,
                Padding = new Thickness(1, 1, 1, 1),
                Margin = new Thickness(0, 10, 0, 10),
                BackgroundColor = Color.White,
                HasShadow = false,
                Content = new StackLayout
                {
                    Padding = new Thickness(10, 10, 10, 10),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Children =
                    {
                        dateLabel,
                        grid
                    }
                }
            };

            Content = frame;
        }

        /// <summary>
        /// Yields null when BindingContext is not a BookingTU.
        /// </summary>
        private BookingTU ViewModel => BindingContext as BookingTU;
    }
}
