/*
 * Builds the team-member selection step, showing one AlternativeSelectedServiceView per selected
 * service inside a scrollable frame, with a Cancel button and a Next toolbar item. As on the
 * service page, the page-level IsLoadedProperty is bound to the view model's IsLoaded, and every
 * change calls Refresh. OnAppearing also calls Refresh when IsLoaded is false, but starts no load
 * of its own. Refresh pre-selects the stylist for any service that has exactly one, and expands
 * the service when only one service is selected. Next runs SelectDatePageCommand when CanGoNext
 * allows; Cancel runs ReturnToMainPageCommand.
 */
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Classes.Controls;
using NorraRia.Mobile.Classes.Navigation;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.PageViewModels;
using System.Linq;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorraRia.Mobile.Views.Pages
{
    [RegisterViewModel(typeof(SelectStylistPageViewModel))]
    public class StylistSelectorPage : BasePage
    {
        /// <summary>
        /// Holds the per-service views. It contains only the loading indicator until Refresh first
        /// clears it.
        /// </summary>
        readonly StackLayout _stackLayout;


        /// <summary>
        /// Bound to IsLoaded in the constructor; its change callback rebuilds the service list.
        /// </summary>
        public static readonly BindableProperty IsLoadedProperty =
            BindableProperty.Create(nameof(BindingContext), typeof(bool),
            typeof(StylistSelectorPage), false, BindingMode.TwoWay,
                propertyChanged: IsLoadedPropertyChanged);
        public StylistSelectorPage()
        {
            this.SetBinding(IsLoadedProperty, nameof(ViewModel.IsLoaded));

            Title = "Select Team Member";
            

            var nextButton = new ToolbarItem()
            {
                Text = "Next"
            };

            // Next moves on to date selection and is enabled only while CanGoNext is true.
            nextButton.SetBinding(MenuItem.CommandProperty, nameof(ViewModel.SelectDatePageCommand));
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

            // The 20-unit bottom margin sits on this inner layout, not on the scroll view as on
            // the service page.
            var outerStackLayout = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 20),
                Padding = new Thickness(0, 0, 0, 0),
                Spacing = 0,

                Children =
                {
                    _stackLayout,
                    cancelButton
                }
            };

            var frame = new Frame
            {
                BackgroundColor = ColourExtensions.Background,
                HasShadow = false,
                Padding = new Thickness(0, 0, 0, 0),
                Content =  new ScrollView { Content = outerStackLayout }
            };



            Content = frame;
        }


        SelectStylistPageViewModel ViewModel => BindingContext as SelectStylistPageViewModel;

        public void Refresh()
        {
            _stackLayout.Children.Clear();

            // With no view model, or a null SelectedServices, the area stays empty after the
            // clear, without the indicator.
            if (ViewModel?.SelectedServices == null) return;

            foreach (var serviceViewModel in ViewModel.SelectedServices)
            {
                //auto select stylist if only 1 is available
                if (serviceViewModel.StylistInformationViewModels.Count == 1)
                {
                    // With a count of exactly one, FirstOrDefault returns that stylist and not
                    // null. It is marked selected before the service view is built from the
                    // service view model.
                    var stylist = serviceViewModel.StylistInformationViewModels.FirstOrDefault();
                    stylist.Selected = true;
                }

              var serviceView = new AlternativeSelectedServiceView(serviceViewModel);
                _stackLayout.Children.Add(serviceView);
            }

            // Only a lone selected service gets expanded. With one service it opens; with zero, or
            // with three, every service keeps its current Expanded value.
            if (ViewModel.SelectedServices.Count != 1)
                return;
            foreach (var serviceViewModel in ViewModel.SelectedServices)
            {
                serviceViewModel.Expanded = true;
            }
            
        }

        protected override void OnDisappearing()
        {
            
            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            

            base.OnAppearing();

            // When IsLoaded is already true, the existing views are kept. Otherwise the list is
            // rebuilt from the current SelectedServices.
            if(ViewModel.IsLoaded)
            {
                return;
            }

            Refresh();
        }
       
        /// <summary>
        /// Runs on every change of the bound IsLoaded value, in either direction, and rebuilds the
        /// list each time.
        /// </summary>
        static  void IsLoadedPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {  
            ((StylistSelectorPage)bindable).Refresh();
        }
    }
}
