/*
 * Builds a collapsible section for one service category. The header row shows the category name,
 * then either a summary line or a green badge with the number of selected services, then a state
 * icon. Below it is a panel with one AlternativeServiceView per service view model. Values come
 * from bindings against the ServiceCategoryViewModel set as BindingContext. Tapping the header
 * flips its Expanded flag, and the panel's IsVisible binding shows or hides the services. Building
 * each child view is wrapped so that one failure does not stop the rest.
 */
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Core.Converters;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.Model;
using System;
using Xamarin.Forms;

namespace NorraRia.Mobile.Views.Controls
{
    public class AlternativeServiceCategoryView : ContentView
    {
        public AlternativeServiceCategoryView(ServiceCategoryViewModel serviceCategoryViewModel)
        {
            // BindingContext is set before anything reads the ViewModel property, which casts it
            // back. The name label and service loop below depend on it during construction, and a
            // null argument makes reading ServiceCategoryName throw.
            BindingContext = serviceCategoryViewModel;

            var serviceStackLayout = new StackLayout
            {
                Padding = new Thickness(15, 0, 15, 0),
                Margin = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            // The panel's visibility follows Expanded only. The service views inside are created
            // whether or not the section starts expanded.
            serviceStackLayout.SetBinding(IsVisibleProperty, "Expanded");

            // The name gets the star column, the summary or badge gets a fixed 100 units, and the
            // state icon gets a fixed 30. The Auto row sizes to the tallest child.
            var serviceHeaderGrid = new Grid()
            {
                Margin = new Thickness(15, 0, 15, 0),
                ColumnSpacing =  0,
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions =  LayoutOptions.StartAndExpand,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = GridLength.Star},
                    new ColumnDefinition{ Width = new GridLength(100,GridUnitType.Absolute)},
                    new ColumnDefinition{ Width = new GridLength(30,GridUnitType.Absolute)},
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition{ Height = new GridLength(15,GridUnitType.Auto)},
                },
            };

            var serviceCategoryNameLabel = new Label
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                Text = ViewModel.ServiceCategoryName,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = ColourExtensions.DarkTextColour,
                Margin = new Thickness(0, 15, 0, 15)
            };

            serviceHeaderGrid.Children.Add(serviceCategoryNameLabel, 0, 0);

            var summaryLabel = new Label
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                Text = ViewModel.ServiceCategoryName,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 10,
                TextColor = ColourExtensions.DarkTextColour,
                Margin = new Thickness(0, 15, 0, 15)
            };

            summaryLabel.SetBinding(Label.TextProperty, "Summary");
            // The summary and the badge share cell (1,0). The summary's visibility goes through
            // InverseBooleanConverter on HasServiceSelected, while the badge binds that flag
            // directly, so the flag chooses which one fills the cell.
            summaryLabel.SetBinding(IsVisibleProperty, "HasServiceSelected", converter: new InverseBooleanConverter());

            var checkmarkGrid = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions =  LayoutOptions.CenterAndExpand,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = GridLength.Auto},
                    new ColumnDefinition {Width = GridLength.Auto},
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition{ Height = new GridLength(15, GridUnitType.Auto) },
                }
            };

            var checkmarkLabel = new StackLayout()
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.End,
                Children = {checkmarkGrid}
            };

            var serviceCountLabel = new Label
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                Text = ViewModel.ServiceCategoryName,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 10,
                TextColor = Color.White,
            };

            // The count sits in the badge's left Auto column and the icon in the right, so the
            // badge widens with the count text.
            serviceCountLabel.SetBinding(Label.TextProperty, "ServicesSelected");

            var checkmark = new FontAwesomeIcon("\uf291")
            {
                FontSize = 10,
                Margin = new Thickness(5, 0, 0, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                TextColor = Color.White
            };

            checkmarkGrid.Children.Add(serviceCountLabel, 0, 0);
            checkmarkGrid.Children.Add(checkmark, 1, 0);

            var serviceCountContentView = new Frame()
            {
                CornerRadius = 5,
                BackgroundColor = ColourExtensions.Green,
                HasShadow = false,
                Padding = new Thickness(5,3, 3,3),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Content = checkmarkLabel
            };

            // The badge is visible only while HasServiceSelected is true.
            serviceCountContentView.SetBinding(IsVisibleProperty, "HasServiceSelected");

            serviceHeaderGrid.Children.Add(summaryLabel, 1, 0);
            serviceHeaderGrid.Children.Add(serviceCountContentView, 1, 0);

            var stateIconLabel = new FontAwesomeIcon("\uF107")
            {
                FontSize = 21,
                FontAttributes = FontAttributes.Bold,
                TextColor = ColourExtensions.LightTextColour,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 15, 0, 15),
                HorizontalOptions = LayoutOptions.EndAndExpand,
            };

            // StateIcon from the view model replaces the constructor glyph as the icon text.
            stateIconLabel.SetBinding(Label.TextProperty, "StateIcon");

            serviceHeaderGrid.Children.Add(stateIconLabel, 2, 0);

            var headerTapped = new TapGestureRecognizer();
            // Only the header grid carries the recognizer, so taps inside the expanded service
            // list do not collapse the category. The handler expects this grid as sender.
            headerTapped.Tapped += HeaderOnTapGestureRecognizerTapped;
            serviceHeaderGrid.GestureRecognizers.Add(headerTapped);

            var layout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            layout.Children.Add(serviceHeaderGrid);
            layout.Children.Add(serviceStackLayout);
            layout.Children.Add(new BoxView
            {
                BackgroundColor = ColourExtensions.SeparatorColour,
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0)
            });

            Content = layout;

            // Each service view model gets one AlternativeServiceView, built once from the
            // collection at this moment. Later additions are not picked up, and an empty
            // collection leaves the panel empty.
            foreach (var serviceViewModel in ViewModel.ServiceViewModels)
            {
                // Each construction is caught on its own. A service whose view throws is written
                // to the console and left out of the panel, and the loop continues with the next
                // one. For example, if the second of three throws, the panel holds the first and
                // third.
                try
                {
                    var alternativeServiceView = new AlternativeServiceView(serviceViewModel);
                    serviceStackLayout.Children.Add(alternativeServiceView);
                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e.ToString());
                }
            }

        }

        /// <summary>
        /// This uses an as cast on BindingContext, so it is null if the context is swapped for
        /// another type.
        /// </summary>
        ServiceCategoryViewModel ViewModel => BindingContext as ServiceCategoryViewModel;

        void HeaderOnTapGestureRecognizerTapped(object sender, EventArgs e)
        {
            // A sender that is not a Grid returns early, with no animation and no change to
            // Expanded.
            if (!(sender is Grid header))
            {
                return;
            }

            // The fades run with continuations and are not awaited, so the handler does not wait
            // on them.
            header.FadeOut(.2, 250).ContinueWith(x =>
            {
                header.FadeIn(1, 250).ContinueWith(y =>
               {
               });
            });

            // The flip happens straight away, alongside the fade. For example, true becomes false
            // and the service panel hides, and the next tap makes it true and shows the panel
            // again.
            ViewModel.Expanded = !ViewModel.Expanded;
        }
    }
}
