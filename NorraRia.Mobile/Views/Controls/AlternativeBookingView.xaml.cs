/*
 * Builds, in code, a white card that summarises one booking: a long date line, then a two-column
 * grid where each booked service takes two rows, with the start time and service name on the first
 * and the stylist on the second. The constructor that takes the online-booking policy values also
 * appends a row of Cancel and Reschedule/Rebook buttons, chosen by comparing BookingDateTime with
 * DateTime.Now plus each hour threshold. The constructor that takes only the view model shows the
 * same card without buttons. Both constructors set BindingContext first, because every read of
 * ViewModel goes through it, and both bind the frame border to the view model's "BorderColor"
 * path.
 */
using System;
using Xamarin.Forms;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.Classes;

namespace NorraRia.Mobile.Views.Controls
{
    /// <summary>
    /// Both constructors build the same header and service grid; only the five-argument one creates
    /// ActionButton and the action row.
    /// </summary>
    public class AlternativeBookingView : ContentView
    {

        /// <summary>
        /// A booking qualifies for an action only while its BookingDateTime is at least the given
        /// number of hours after DateTime.Now; the flag must also be true.
        /// </summary>
        public AlternativeBookingView(BookingViewModel bookingViewModel, bool allowOnlineBookingRescheduling, int allowOnlineBookingReschedulingUpToHoursBefore, bool allowOnlineBookingCancelling, int allowOnlineBookingCancellingUpToHoursBefore)
        {
            // ViewModel casts BindingContext, so this assignment must come before any ViewModel
            // read below, or those reads would dereference null.
            BindingContext = bookingViewModel;

            // Column 0 is fixed at 35 units for the short start time; the star column takes the
            // remaining width for service and stylist text.
            var grid = new Grid
            {
                ColumnSpacing = 5,
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = new GridLength(35) },
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = new GridLength(10, GridUnitType.Star) },
                    },
            };

            // Row cursor: each service uses two rows, so service k starts on row 2k.
            var i = 0;

            // For services A and B, A fills rows 0 and 1, and B fills rows 2 and 3.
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

                // Advance so the stylist line sits under the service name; column 0 of that row
                // stays empty.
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


            // ToLongDateString formats with the current culture, so the wording of the date
            // follows device settings.
            var dateLabel = new Label
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                Text = ViewModel.BookingDate.ToLongDateString(),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColourExtensions.LightTextColour
            };

            // The label follows the action that the button takes: a booking that has not started
            // yet is rescheduled, any other is rebooked.
            ActionButton = new Button
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                Text = ViewModel.IsFutureBooking ? "Reschedule" : "Rebook",
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Command = ViewModel.BookingCommand,
                BackgroundColor = ColourExtensions.Green,
                CornerRadius = 5,
                Padding = new Thickness(5, 5, 5, 5),
                HeightRequest = 50
            };

            // The path resolves against the booking view model once the button inherits this
            // view's BindingContext, so the button border tracks the same value as the frame
            // border.
            ActionButton.SetBinding(Button.BorderColorProperty, "BorderColor");

            // Date line, then the service grid; an action row or a single button may be appended
            // below.
            var stackLayout = new StackLayout
            {
                Padding = new Thickness(10, 10, 10, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    dateLabel,
                    grid
                }
            };

            // With a 24-hour threshold and a booking at 10:00 tomorrow, the check passes at 09:00
            // today, since the booking is not before 09:00 tomorrow, and fails at 11:00 today,
            // since it is before 11:00 tomorrow.
            if (allowOnlineBookingCancelling && ViewModel.BookingDateTime >= DateTime.Now.AddHours(allowOnlineBookingCancellingUpToHoursBefore))
            {
                var actionsGrid = new Grid
                {
                    ColumnSpacing = 5,
                    RowSpacing = 0,
                    Padding = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(0, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = new GridLength(10, GridUnitType.Star) },
                    },
                };

                var cancelButton = new Button
                {
                    FontFamily = FontExtensions.GetMontserratRegularFont(),
                    Text = "Cancel",
                    TextColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Command = ViewModel.CancelBookingCommand,
                    BackgroundColor = ColourExtensions.Red,
                    CornerRadius = 5,
                    Padding = new Thickness(5, 5, 5, 5),
                    HeightRequest = 50
                };

                // Both actions are allowed: Cancel takes the left half and the action button the
                // right.
                if (allowOnlineBookingRescheduling && ViewModel.BookingDateTime >= DateTime.Now.AddHours(allowOnlineBookingReschedulingUpToHoursBefore))
                {
                    actionsGrid.Children.Add(cancelButton, 0, 0);
                    actionsGrid.Children.Add(ActionButton, 1, 0);
                }
                else
                {
                    // Only cancelling is allowed, so Cancel spans both columns instead of leaving
                    // the right half blank.
                    Grid.SetColumnSpan(cancelButton, 2);
                    actionsGrid.Children.Add(cancelButton, 0, 0);
                }

                stackLayout.Children.Add(actionsGrid);
            }
            else
            {
                // && binds tighter than ||, so the button shows when rescheduling is allowed and
                // within its window, or when the booking time has already passed, whatever the
                // rescheduling flag says.
                if (allowOnlineBookingRescheduling && ViewModel.BookingDateTime >= DateTime.Now.AddHours(allowOnlineBookingReschedulingUpToHoursBefore)
                    || ViewModel.BookingDateTime <= DateTime.Now)
                    stackLayout.Children.Add(ActionButton);
            }




            // The 1-unit padding keeps the content just inside the bound border, and the 10-unit
            // bottom margin spaces cards stacked in a list.
            var frame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 5,
                Padding = new Thickness(1, 1, 1, 1),
                Margin = new Thickness(0, 0, 0, 10),
                BackgroundColor = Color.White,
                HasShadow = false,
                Content = stackLayout
            };

            frame.SetBinding(Frame.BorderColorProperty, "BorderColor");

            Content = frame;
        }

        /// <summary>
        /// Read-only variant: same header and service grid, with no buttons, so ActionButton stays
        /// null after this constructor.
        /// </summary>
        public AlternativeBookingView(BookingViewModel bookingViewModel)
        {
            BindingContext = bookingViewModel;

            var grid = new Grid
            {
                ColumnSpacing = 5,
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = new GridLength(35) },
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = new GridLength(10, GridUnitType.Star) },
                    },
            };

            // Same two-rows-per-service cursor as in the other constructor.
            var row = 0;

            foreach (var service in ViewModel.BookingServices)
            {
                grid.Children.Add(new Label
                {
                    FontFamily = FontExtensions.GetMontserratRegularFont(),
                    Text = service.BookingServiceStartTime.OutputTime(true),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                    TextColor = ColourExtensions.TextColour
                }, 0, row);

                grid.Children.Add(new Label
                {
                    FontFamily = FontExtensions.GetMontserratRegularFont(),
                    Text = service.ServiceName,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    TextColor = ColourExtensions.TextColour
                }, 1, row);

                row++;

                grid.Children.Add(new Label
                {
                    FontFamily = FontExtensions.GetMontserratRegularFont(),
                    Text = $"with {service.StylistName}",
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = ColourExtensions.LightTextColour
                }, 1, row);

                row++;
            }

            var frame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 5,
                Padding = new Thickness(1, 1, 1, 1),
                Margin = new Thickness(0, 0, 0, 10),
                BackgroundColor = Color.White,
                HasShadow = false,
                Content = new StackLayout
                {
                    Padding = new Thickness(10, 10, 10, 10),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Children =
                    {
                        new Label
                        {
                            // The date label is built inline here, as it is not referenced again,
                            // unlike dateLabel above.
                            FontFamily = FontExtensions.GetMontserratRegularFont(),
                            Text = ViewModel.BookingDate.ToLongDateString(),
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                            TextColor = ColourExtensions.LightTextColour
                        },
                        grid
                    }
                }
            };

            frame.SetBinding(Frame.BorderColorProperty, "BorderColor");

            Content = frame;
        }


        /// <summary>
        /// Returns null when BindingContext is not a BookingViewModel, including before the
        /// constructors assign it.
        /// </summary>
        private BookingViewModel ViewModel => BindingContext as BookingViewModel;

        /// <summary>
        /// Public so callers can reach the Reschedule/Rebook button; only the five-argument
        /// constructor assigns it.
        /// </summary>
        public Button ActionButton;

        /// <summary>
        /// Has the shape of a bindable-property change callback: it casts the bindable to this view
        /// and copies the new Color onto ActionButton's border.
        /// </summary>
        private static void BorderColourPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var control = (AlternativeBookingView)bindable;
            control.ActionButton.BorderColor = (Color)newvalue;
        }
    }
}
