/*
 * Final screen after a booking. It has no back button and shows a white thank-you panel, a stack
 * that holds a spinner, and a red "Close" button bound to ReturnToMainPageCommand. The thank-you
 * panel, the spinner stack and the button sit in a margined column inside an outer scroll view, so
 * long content can scroll.
 */
namespace NorraRia.Mobile.Views.Pages
{
    using Classes.Navigation;
    using Core.Extensions;
    using PageViewModels;
    using Xamarin.Forms;
    using FontExtensions = Classes.FontExtensions;

    [RegisterViewModel(typeof(CompletedBookingPageViewModel))]
    public class CompletedPage : BasePage
    {
        /// <summary>
        /// Public handle on the stack created in the constructor. This class never changes its
        /// children, so the spinner keeps running here.
        /// </summary>
        public StackLayout BookingToConfirm;

        /// <summary>
        /// Null unless the binding context is a CompletedBookingPageViewModel; the bindings below
        /// then have no source.
        /// </summary>
        CompletedBookingPageViewModel ViewModel => BindingContext as CompletedBookingPageViewModel;

        public CompletedPage()
        {
            Title = "Completed";

            //hide the back button
            NavigationPage.SetHasBackButton(this, false);

            // Starts with a single spinner whose IsVisible and IsRunning are fixed to true rather
            // than bound to a loading flag.
            var mainStackLayout = new StackLayout()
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

            BookingToConfirm = mainStackLayout;

            // Reuses BasePage's factory with a red colour and the text "Close" in place of the
            // default "Cancel".
            var cancelButton = GetCancelButton(ColourExtensions.Red, "Close");
            // The binding resolves "ReturnToMainPageCommand" on the binding context once it is
            // set. Until then, the button has no command to run.
            cancelButton.SetBinding(Button.CommandProperty, nameof(ViewModel.ReturnToMainPageCommand));


            // Drops the factory's default 15-point side margins because the enclosing stack
            // already adds 15 on each side.
            cancelButton.Margin = new Thickness(0, 0, 0, 0);

            // StartAndExpand keeps the content at the top, with any spare height left below the
            // button.
            var stack = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(15, 20, 15, 0),
                Spacing = 0,
                Children =
                {
                    new Frame()
                    {
                        // The thank-you text sits in its own scroll view inside a rounded white
                        // card, padded 10 on all sides.
                        CornerRadius = 5,
                        BackgroundColor = Color.White,
                        HasShadow = false,
                        Padding = new Thickness(10, 10, 10, 10),
                        Content = new ScrollView
                        {
                            Content = new StackLayout
                            {
                                Children =
                                {
                                    new Label()
                                    {
                                        Text = "Thank you for your booking",
                                        FontFamily = FontExtensions.GetMontserratRegularFont(),
                                        HorizontalOptions = LayoutOptions.StartAndExpand,
                                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                        TextColor = ColourExtensions.TextColour
                                    },
                                }
                            }
                        }
                    },
                    this.BookingToConfirm,
                    cancelButton
                }
            };

            // The outer scroll view lets the whole column scroll when it is taller than the
            // screen. Its bottom margin of 20 keeps the button off the edge.
            Content = new Frame()
            {
                BackgroundColor = ColourExtensions.Background,
                Content = new ScrollView
                {
                    Margin = new Thickness(0, 0, 0, 20),
                    Content = stack
                },
                Padding = new Thickness(0, 0, 0, 0),
                HasShadow = false
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
