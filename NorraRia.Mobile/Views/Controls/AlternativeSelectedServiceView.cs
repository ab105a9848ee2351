/*
 * Builds a collapsible section for one service. The header row shows the service name, then either
 * a summary line or a green badge with the selected-stylist count, then a state icon. Below it is
 * a panel with one AlternativeStylistView per stylist view model. Live values come from bindings
 * against the ServiceViewModel passed in as BindingContext. Tapping the header flips its Expanded
 * flag, and the panel's IsVisible binding turns that into show or hide. A one-unit separator line
 * closes the section.
 */
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Core.Converters;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.Model;
using System;
using Xamarin.Forms;

namespace NorraRia.Mobile.Views.Controls
{
    public class AlternativeSelectedServiceView : ContentView
    {
        public AlternativeSelectedServiceView(ServiceViewModel serviceViewModel)
        {
            // BindingContext must be set first, because the ViewModel property reads it back and
            // the name label and stylist loop below use it during construction. A null argument
            // makes ViewModel null, so reading ServiceName throws.
            BindingContext = serviceViewModel;

            var serviceStackLayout = new StackLayout
            {
                Padding = new Thickness(20, 0, 20, 0),
                Margin = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            // The stylist panel is shown or hidden only through Expanded, which the header tap
            // flips. The child views are built whatever that state is.
            serviceStackLayout.SetBinding(IsVisibleProperty, "Expanded");

            // There are three columns. The name takes the remaining width, column 1 is a fixed 100
            // units for the summary or badge, and column 2 is a fixed 30 units for the state icon.
            // The single Auto row sizes to its content.
            var serviceHeaderGrid = new Grid()
            {
                Margin = new Thickness(20, 0, 20, 0),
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

            var serviceNameLabel = new Label
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                Text = ViewModel.ServiceName,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = ColourExtensions.DarkTextColour,
                Margin = new Thickness(0, 15, 0, 15)
            };

            serviceHeaderGrid.Children.Add(serviceNameLabel, 0, 0);

            var summaryLabel = new Label
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 10,
                TextColor = ColourExtensions.DarkTextColour,
                Margin = new Thickness(0, 15, 0, 15)
            };

            summaryLabel.SetBinding(Label.TextProperty, "Summary");
            // The summary and the badge both sit in cell (1,0). The summary's visibility goes
            // through InverseBooleanConverter on HasSelectedStylists, while the badge binds the
            // same flag directly, so that flag decides which of the two fills the cell.
            summaryLabel.SetBinding(IsVisibleProperty, "HasSelectedStylists", converter: new InverseBooleanConverter());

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

            // This is a StackLayout that wraps checkmarkGrid and becomes the Frame's content.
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
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 10,
                TextColor = Color.White,
            };

            serviceCountLabel.SetBinding(Label.TextProperty, "SelectedStylistCount");

            var checkmark = new FontAwesomeIcon("\uF00C")
            {
                FontSize = 12,
                Margin = new Thickness(5, 0, 0, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                TextColor = Color.White
            };

            // The count goes in the left Auto column and the icon in the right one, so the badge
            // grows with the width of the count text.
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

            // The badge appears only while HasSelectedStylists is true.
            serviceCountContentView.SetBinding(IsVisibleProperty, "HasSelectedStylists");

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

            // The glyph passed to the constructor above is only the initial text; this binding
            // replaces it, so the icon follows the view model's StateIcon.
            stateIconLabel.SetBinding(Label.TextProperty, "StateIcon");

            serviceHeaderGrid.Children.Add(stateIconLabel, 2, 0);

            var headerTapped = new TapGestureRecognizer();
            // The recognizer is attached only to the header grid, so taps on the stylist panel do
            // not toggle the section. The handler relies on this grid being the sender.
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

            // One AlternativeStylistView is built per item, once, from the collection as it stands
            // now. Items added later get no view here, and an empty collection leaves the panel
            // without children.
            foreach (var stylistInformationViewModel in ViewModel.StylistInformationViewModels)
            {
                var alternativeStylistView = new AlternativeStylistView(stylistInformationViewModel);
                serviceStackLayout.Children.Add(alternativeStylistView);
            }

        }

        /// <summary>
        /// This resolves BindingContext with as, so it is null if BindingContext is later replaced
        /// by anything other than a ServiceViewModel.
        /// </summary>
        ServiceViewModel ViewModel => BindingContext as ServiceViewModel;

        void HeaderOnTapGestureRecognizerTapped(object sender, EventArgs e)
        {
            // For a sender that is not a Grid, nothing animates and Expanded stays unchanged.
            if (!(sender is Grid header))
            {
                return;
            }

            // The fade calls are started with continuations but not awaited, so the handler
            // carries on at once.
            header.FadeOut(.2, 250).ContinueWith(x =>
            {
                header.FadeIn(1, 250).ContinueWith(y =>
               {
               });
            });

            // The toggle runs immediately rather than after the fade. For example, Expanded false
            // becomes true on a tap and the panel shows; a second tap sets it back to false and
            // hides it.
            ViewModel.Expanded = !ViewModel.Expanded;
        }
    }
}
