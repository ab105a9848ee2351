/*
 * Builds the service-selection step: warning banners, a list of service categories, a Cancel
 * button and a Next toolbar item, all bound to SelectServicePageViewModel. OnAppearing starts
 * loading with LoadAsync unless the view model already reports IsLoaded. The page's
 * IsLoadedProperty is bound to the view model's IsLoaded, and any change to it calls Refresh.
 * Refresh replaces the loading indicator with one AlternativeServiceCategoryView per category.
 * Next runs SelectStylistPageCommand and is enabled by CanGoNext; Cancel runs
 * ReturnToMainPageCommand.
 */
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Classes.Controls;
using NorraRia.Mobile.Classes.Navigation;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.PageViewModels;
using NorraRia.Mobile.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorraRia.Mobile.Views.Pages
{
    [RegisterViewModel(typeof(SelectServicePageViewModel))]
    public class ServiceSelectorPage : BasePage
    {
        readonly StackLayout _stackLayout;

        /// <summary>
        /// Bound to the view model's IsLoaded in the constructor, with a two-way default binding
        /// mode. Its change callback is the hook that rebuilds the category list once loading
        /// finishes.
        /// </summary>
        public static readonly BindableProperty IsLoadedProperty =
            BindableProperty.Create(nameof(BindingContext), typeof(bool),
            typeof(ServiceSelectorPage), false, BindingMode.TwoWay,
                propertyChanged: IsLoadedPropertyChanged);
       
        public ServiceSelectorPage()
        {

            // Any exception during construction is written to the console and swallowed. The page
            // then keeps only what was set up before the failure.
            try
            {

                 // This binding only takes effect once a BindingContext is assigned to the page.
                 this.SetBinding(IsLoadedProperty, nameof(ViewModel.IsLoaded));


                Title = "Select Services";
               
         // The custom-message banner starts with empty text. Both its visibility and its text come
         // from the view model.
         var warningCustomMessageView = new Warning(ColourExtensions.Red, "");
                warningCustomMessageView.SetBinding(IsVisibleProperty, nameof(ViewModel.HasCustomOnlineBookingMessage));
                warningCustomMessageView.SetBinding(Views.Controls.Warning.WarningTextProperty, nameof(ViewModel.CustomOnlineBookingMessage));

         // Two skin-test alerts with fixed text are tied to separate flags,
         // ShouldDisplaySkinTestAlert and ShouldDisplaySkinTestAlertWithIgnoreOn. Only the first
         // asks the user to call the salon.
         var warningSkinTestAlertView = new Warning(ColourExtensions.Red,
                        "Some services require a skin test 48hrs prior to the appointment, please call the salon to book. Thank you");
                warningSkinTestAlertView.SetBinding(IsVisibleProperty, nameof(ViewModel.ShouldDisplaySkinTestAlert));

         var warningSkinTestAlertIgnoreOnView = new Warning(ColourExtensions.Red,
                        "Some services require a skin test 48hrs prior to the appointment");
                warningSkinTestAlertIgnoreOnView.SetBinding(IsVisibleProperty, nameof(ViewModel.ShouldDisplaySkinTestAlertWithIgnoreOn));

         // This amber banner takes its text from SkinWarningText rather than fixed wording.
         var warningSkinTestView = new Warning(ColourExtensions.Amber, "");
                warningSkinTestView.SetBinding(IsVisibleProperty, nameof(ViewModel.ShouldDisplaySkinTestWarning));
                warningSkinTestView.SetBinding(Views.Controls.Warning.WarningTextProperty, nameof(ViewModel.SkinWarningText));

                var nextButton = new ToolbarItem()
                {
                    Text = "Next"
                };

                nextButton.SetBinding(MenuItem.CommandProperty, nameof(ViewModel.SelectStylistPageCommand));
                // Next stays disabled until the view model's CanGoNext is true.
                nextButton.SetBinding(MenuItem.IsEnabledProperty, nameof(ViewModel.CanGoNext));


                ToolbarItems.Add(nextButton);

                var activityIndicator = new NorraRiaActivityIndicator
                {
                    HeightRequest = 60,
                    WidthRequest = 60,
                    Margin = new Thickness(0, 150, 0, 0),
                    BackgroundColor = Color.Transparent,
                    Color = ColourExtensions.ActivityIndicatorColor,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand

                };

                activityIndicator.SetBinding(IsVisibleProperty, nameof(ViewModel.IsLoading));
                activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(ViewModel.IsLoading));


                _stackLayout = new StackLayout
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0, 0, 0, 0),
                    Spacing = 0,


                    Children =
                {
                    activityIndicator
                }
                };

                var cancelButton = GetCancelButton(ColourExtensions.Red, "Cancel");
                cancelButton.SetBinding(Button.CommandProperty, nameof(ViewModel.ReturnToMainPageCommand));

                // The four banners sit above the category list and Cancel sits last. Refresh only
                // touches _stackLayout, so rebuilding the categories never moves the banners or
                // the button.
                var outerStackLayout = new StackLayout
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0, 0, 0, 0),
                    Spacing = 0,

                    Children =
                {
                    warningCustomMessageView,
                    warningSkinTestAlertView,
                    warningSkinTestAlertIgnoreOnView,
                    warningSkinTestView,
                    _stackLayout,
                    cancelButton
                }
                };

                var frame = new Frame
                {
                    BackgroundColor = ColourExtensions.Background,
                    HasShadow = false,
                    Padding = new Thickness(0, 0, 0, 0),
                };
                // The scroll view wraps banners, categories and Cancel together, so a long
                // category list can scroll. It keeps a 20-unit bottom margin.
                var scrollView = new ScrollView {Margin = new Thickness(0, 0, 0, 20) };

                scrollView.Content = outerStackLayout;

                frame.Content = scrollView;

                Content = frame;
            }
        catch (System.Exception ex)
            {
                System.Console.WriteLine(ex);
            }
        }


        SelectServicePageViewModel ViewModel => BindingContext as SelectServicePageViewModel;

        public void Refresh()
        {
            // Clearing removes the loading indicator and any earlier category views, so a repeat
            // call does not duplicate categories.
            _stackLayout.Children.Clear();

            if (ViewModel?.ServiceCategoryViewModels == null) return;

            // Each category view is built in its own try block. A failure on one category is
            // logged and skipped, and the rest are still added.
            foreach (var serviceCategoryViewModel in ViewModel.ServiceCategoryViewModels)
                try
                {
                    var serviceCategoryView =
                       new AlternativeServiceCategoryView(serviceCategoryViewModel);
                    _stackLayout.Children.Add(serviceCategoryView);
                }
                catch (System.Exception e)
                {
                    System.Console.WriteLine(e.ToString());
                }
        }
        /// <summary>
        /// BindableProperty needs a static callback, so this casts the bindable back to the page
        /// and rebuilds it. It runs on every change, whether IsLoaded becomes true or false.
        /// </summary>
        static void IsLoadedPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            ((ServiceSelectorPage)bindable).Refresh();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // When IsLoaded is already true, the load is skipped and the existing category views
            // stay when the user comes back to this page.
            if(ViewModel.IsLoaded)
            {
                return;
            }

            // This call is not awaited here. The category list is rebuilt through the IsLoaded
            // binding when that value changes.
            ViewModel.LoadAsync();
        }
    }
}
