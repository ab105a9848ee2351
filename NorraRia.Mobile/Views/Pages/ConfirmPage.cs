/*
 * Builds a booking confirmation page entirely in code and binds it to a
 * ConfirmBookingPageViewModel set as its binding context. The title, the confirm button's command,
 * visibility and optional price text, and the cancel button's command are all bound by property
 * name, so the view model drives what the page shows. The layout stacks a message, a booking area
 * that starts with only a spinner, and the confirm button, with the cancel button placed below
 * that group.
 */
using Autofac;
using NorraRia.Mobile.PageViewModels;
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Core;
using NorraRia.Mobile.Classes.Navigation;
using NorraRia.Mobile.Views.Controls;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.Core.Converters;
using Xamarin.Forms;

namespace NorraRia.Mobile.Views.Pages
{
    [RegisterViewModel(typeof(ConfirmBookingPageViewModel))]
    public class ConfirmPage : BasePage
    {
        public Button ConfirmBtn { get; }

        /// <summary>
        /// Public so other code can reach the booking area; as built here it holds only a running
        /// activity indicator.
        /// </summary>
        public StackLayout BookingToConfirm;

        public MessageWithFrame Message;

        /// <summary>
        /// Yields null when the binding context is not a ConfirmBookingPageViewModel.
        /// </summary>
        ConfirmBookingPageViewModel ViewModel => BindingContext as ConfirmBookingPageViewModel;

        public ConfirmPage()
        {
            Message = new MessageWithFrame("Please check your booking and click Confirm");

            // The page title follows the view model's CountDownPageTitle rather than a fixed
            // string.
            this.SetBinding(TitleProperty, nameof(ConfirmBookingPageViewModel.CountDownPageTitle));

            ConfirmBtn = new Button
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                BackgroundColor = ColourExtensions.Green,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.StartAndExpand,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(15, 5, 15, 5),
                Text = "Confirm",
                IsVisible = false,
                WidthRequest = 200,
                HeightRequest = 50,
                CornerRadius = 5
            };

            // nameof is evaluated at compile time, so these bindings compile to plain property
            // names and never read the ViewModel property, even while it is null.
            ConfirmBtn.SetBinding(Button.CommandProperty, nameof(ViewModel.ConfirmBookingCommand));
            // The converter inverts IsLoading, so the button is shown only when IsLoading is
            // false; for example, IsLoading true gives IsVisible false.
            ConfirmBtn.SetBinding(IsVisibleProperty, nameof(ViewModel.IsLoading), converter: new InverseBooleanConverter());

            // When prices are shown, the button's label is bound to TotalPrice in place of the
            // fixed "Confirm" text.
            if (App.ShowPrices)
            {
                ConfirmBtn.SetBinding(Button.TextProperty, nameof(ViewModel.TotalPrice));
            }

            var cancelBtn = GetCancelButton(ColourExtensions.Red, "Cancel");
            // The cancel action goes through the view model's ReturnToMainPageCommand.
            cancelBtn.SetBinding(Button.CommandProperty, nameof(ViewModel.ReturnToMainPageCommand));

            BookingToConfirm = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(0, 0, 0, 0),
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new ActivityIndicator
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        IsVisible = true,
                        IsRunning = true,
                        Margin = new Thickness(20, 20, 20, 20),
                        Color = ColourExtensions.LightTextColour
                    }
                }
            };

            // The frame's 20-unit bottom margin keeps the cancel button clear of the page's lower
            // edge.
            Content = new Frame
            {
                BackgroundColor = ColourExtensions.Background,
                HasShadow = false,
                Margin = new Thickness(0, 0, 0, 20),
                Padding = new Thickness(0, 0, 0, 0),
                Content = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0,

                    Children =
                    {

                        new StackLayout
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Margin=new Thickness(15,15,15,15),
                            Spacing=0,
                            Children =
                            {
                                Message,
                                BookingToConfirm,
                                ConfirmBtn

                            }
                        },
                        cancelBtn

                    }
                }
            };
        }

        /// <summary>
        /// Adds nothing beyond the base page's appearing behaviour.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
