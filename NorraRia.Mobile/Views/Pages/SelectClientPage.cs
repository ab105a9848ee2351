/*
 * Builds a page that lists the logged-in client and each of their associated clients as buttons,
 * so the user can choose who to continue as. The constructor sets up a framed stack layout that
 * holds only a loading indicator bound to the view model's IsLoading. Each time the page appears
 * with a bound view model, RefreshClients replaces that content with an introduction and one
 * button per person. Each button carries that person's ClientId as its BindingContext and sends
 * its Clicked event to the view model's ActionClient handler.
 */
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Classes.Controls;
using NorraRia.Mobile.Classes.Navigation;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.PageViewModels;
using NorraRia.Mobile.Views.Controls;
using Xamarin.Forms;

namespace NorraRia.Mobile.Views.Pages
{
    [RegisterViewModel(typeof(SelectClientViewModel))]
    public class SelectClientPage : BasePage
    {
        /// <summary>
        /// The only container RefreshClients rebuilds. The constructor's loading indicator is its
        /// sole child until the first refresh clears it.
        /// </summary>
        readonly StackLayout _stackLayout;

        public SelectClientPage()
        {
            Title = "Select Client";

            var activityIndicator = new NorraRiaActivityIndicator
            {
                HeightRequest = 60,
                WidthRequest = 60,
                Margin = new Thickness(0, 50, 0, 0),
                BackgroundColor = Color.Transparent,
                Color = ColourExtensions.ActivityIndicatorColor,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand

            };

            // The indicator shows and spins only while IsLoading is true. These bindings use
            // property names, so they resolve against whatever BindingContext is set later.
            activityIndicator.SetBinding(IsVisibleProperty, nameof(ViewModel.IsLoading));
            activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(ViewModel.IsLoading));


            _stackLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions =  LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,

                Children =
                {
                    activityIndicator
                }
            };


            var frame = new Frame
            {
                BackgroundColor = ColourExtensions.Background,
                HasShadow = false,
                Padding = new Thickness(0, 0, 0, 0),
                Content = _stackLayout
            };

            Content = frame;
        }


        /// <summary>
        /// This is null when no BindingContext is set or a different type is bound, which is why
        /// callers check it first.
        /// </summary>
        SelectClientViewModel ViewModel => BindingContext as SelectClientViewModel;

        void RefreshClients()
        {
            // Clearing first makes each appearance rebuild the list instead of adding duplicate
            // buttons. It also removes the loading indicator.
            _stackLayout.Children.Clear();

            // With no view model, or a null associated-client list, the page is left blank, with
            // no buttons and no indicator.
            if (ViewModel?.ClientLoginTU.AssociatedClients == null) return;

            _stackLayout.Children.Add(new Introduction("Please select your family member to proceed"));



            // The first button stands for the logged-in client. Its text joins first name and
            // surname with a space character, so "Ann" and "Lee" give "Ann Lee".
            var clientButton = new Button
            {
                BackgroundColor = ColourExtensions.Green,
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                TextColor = Color.White,
                Text = ViewModel.ClientLoginTU.FirstName + ' ' + ViewModel.ClientLoginTU.Surname,
                Margin = new Thickness(15,15,15,0),
                Padding = new Thickness(15, 5,15,5),
                FontAttributes = FontAttributes.Bold,
                WidthRequest = 200,
                HeightRequest = 50,
                CornerRadius = 5,
                BindingContext = ViewModel.ClientLoginTU.ClientId

            };

          

            _stackLayout.Children.Add(clientButton);


            // The handler gets the button as sender, and the ClientId stored in the button's
            // BindingContext can be read from it.
            clientButton.Clicked += ViewModel.ActionClient;



            // This adds one button per associated client, styled the same and in the collection's
            // order, below the logged-in client's button. An empty collection leaves just that
            // first button.
            foreach (var client in ViewModel.ClientLoginTU.AssociatedClients)
            {

                clientButton = new Button
                {
                    BackgroundColor = ColourExtensions.Green,
                    FontFamily = FontExtensions.GetMontserratRegularFont(),
                    TextColor = Color.White,
                    Text = client.FirstName + ' ' + client.Surname,
                    Margin = new Thickness(15, 15, 15, 0),
                    Padding = new Thickness(15, 5, 15, 5),
                    FontAttributes = FontAttributes.Bold,
                    WidthRequest = 200,
                    HeightRequest = 50,
                    CornerRadius = 5,
                    BindingContext = client.ClientId

                };



                _stackLayout.Children.Add(clientButton);


                clientButton.Clicked += ViewModel.ActionClient;
            }
        }


        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }


        /// <summary>
        /// RefreshClients runs on every appearance, so returning to this page rebuilds the buttons
        /// from the view model's current state.
        /// </summary>
        protected override void OnAppearing()
        {

            base.OnAppearing();

            if (ViewModel != null)
            {
                RefreshClients();

            }
        }

    }
}
