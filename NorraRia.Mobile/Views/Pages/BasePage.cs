/*
 * Base for the app's content pages. It gives every subclass the shared background colour, an empty
 * back-button title, and a borderless, padding-free frame as its starting content. It also offers
 * a factory for the app's standard action button.
 */
namespace NorraRia.Mobile.Views.Pages
{
    using Classes;
    using Core.Extensions;
    using Xamarin.Forms;

    public class BasePage : ContentPage
    {
        public BasePage()
        {
            // An empty string leaves the back button that returns to this page with no text beside
            // its arrow.
            NavigationPage.SetBackButtonTitle(this, "");
            BackgroundColor = ColourExtensions.Background;
            PageContent = new Frame
            {
                BackgroundColor = ColourExtensions.Background,
                Padding = new Thickness(0, 0, 0, 0),
                HasShadow = false
            };

            // Subclasses in this folder assign Content themselves, which replaces this frame, so
            // PageContent is then no longer on screen.
            Content = this.PageContent;
        }

        public Frame PageContent;

        /// <summary>
        /// Returns a new button on each call, so callers can change margin or bindings without
        /// affecting other buttons. EndAndExpand pushes it toward the bottom of a vertical layout.
        /// </summary>
        public Button GetCancelButton(Color color, string text = "Cancel")
        {
            return new Button
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                VerticalOptions = LayoutOptions.EndAndExpand,
                BackgroundColor = color,
                TextColor = Color.White,
                Margin = new Thickness(15, 10, 15, 10),
                Padding = new Thickness(15, 5, 15, 5),
                FontAttributes = FontAttributes.Bold,
                Text = text,
                WidthRequest = 200,
                HeightRequest = 50,
                CornerRadius = 5
            };
        }
    }
}
