/*
 * Confirmation screen for cancelling one booking from a CancelBookingViewModel. The constructor
 * lays out an explanatory message, a holder that starts out showing a spinner, and a red button
 * bound to ConfirmCancelBookingCommand. That button is enabled only while IsLoading is false. Each
 * time the page appears, the spinner is swapped for a card built from the view model's
 * BookingViewModel, and IsLoading is then cleared.
 */
namespace NorraRia.Mobile.Views.Pages
{
    using Core.Converters;
    using Classes;
    using Core.Extensions;
    using PageViewModels;
    using NorraRia.Mobile.Classes.Navigation;
    using NorraRia.Mobile.Views.Controls;
    using Xamarin.Forms;

    [RegisterViewModel(typeof(CancelBookingViewModel))]
    public class CancelBookingPage : BasePage
    {
        readonly StackLayout _bookingToConfirm;

        CancelBookingViewModel ViewModel => BindingContext as CancelBookingViewModel;
        /// <summary>
        /// IsVisible and IsRunning are fixed to true rather than bound, so this spinner shows until
        /// OnAppearing clears the holder.
        /// </summary>
        public ActivityIndicator ActivityInd;

        public CancelBookingPage()
        {
            Title = "Cancel Booking";

            ActivityInd = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = true,
                IsRunning = true,
                Margin = new Thickness(20, 20, 20, 20),
                Color = ColourExtensions.LightTextColour
            };

            var submitBookingButton = new Button()
            {         
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                BackgroundColor = ColourExtensions.Red,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.StartAndExpand,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(15, 5, 15, 5),
                Text = "Confirm cancellation",
                IsVisible = true,
                WidthRequest = 200,
                HeightRequest = 50,
                CornerRadius =  5
            };

            submitBookingButton.SetBinding(Button.CommandProperty, nameof(ViewModel.ConfirmCancelBookingCommand));
            // The inverse converter turns IsLoading true into IsEnabled false, which blocks a
            // second tap while the cancellation is running.
            submitBookingButton.SetBinding(Button.IsEnabledProperty, nameof(ViewModel.IsLoading), converter: new InverseBooleanConverter());

            // Holder whose only child changes: the spinner at first, then the booking card placed
            // here by OnAppearing.
            _bookingToConfirm = new StackLayout()
            {
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(0, 0, 0, 0),
                Children =
                {
                    ActivityInd
                },
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var mainStackLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children =
                {
                    new StackLayout()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Margin = new Thickness(15, 15, 15, 15),
                        Spacing = 0,
                        Children =
                        {
                            new MessageWithFrame("Please review the booking below and click 'Confirm cancellation' if you wish to continue."),
                            this._bookingToConfirm,
                            submitBookingButton
                        }
                    }
                }
            };

            // Replaces BasePage's initial frame; the bottom margin of 20 keeps the button clear of
            // the screen edge.
            Content = new Frame()
            {
                BackgroundColor = ColourExtensions.Background,
                Margin = new Thickness(0, 0, 0, 20),
                Content = mainStackLayout,
                Padding = new Thickness(0, 0, 0, 0),
                HasShadow = false
            };
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Without a view model the spinner stays in place and IsLoading is not changed, so the
            // button remains bound to no source.
            if (ViewModel == null)
            {
                return;
            }

            // A new card is built on every appearance, so a booking changed in the view model
            // between visits is shown fresh.
            var bookingView = new AlternativeBookingView(ViewModel.BookingViewModel)
            {
                Padding = new Thickness(0, 10, 0, 0)
            };

            // The card is hidden while IsLoading is true, so it disappears during the cancellation
            // and the button is disabled at the same moment.
            bookingView.SetBinding(IsVisibleProperty, nameof(ViewModel.IsLoading), converter: new InverseBooleanConverter());

            // Clearing first drops the spinner or an earlier card, so returning to the page never
            // stacks two cards.
            _bookingToConfirm.Children.Clear();
            _bookingToConfirm.Children.Add(bookingView);
            // Set last, once the card is in place: this shows the card and enables the button
            // through their inverse bindings.
            ViewModel.IsLoading = false;
        }
    }
}
