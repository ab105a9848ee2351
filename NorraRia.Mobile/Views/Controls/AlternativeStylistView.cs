/*
 * Builds a tappable card for one stylist choice from a StylistInformationViewModel: a name row
 * with a selection icon, an optional level and price row, and a rounded white Frame around them.
 * The view model becomes the BindingContext, so the icons follow its Selected property and the
 * frame border follows its Color property. Tapping the frame flips Selected on the view model, and
 * the icon bindings then swap which icon is visible. Name, level and price are copied into the
 * labels once at construction rather than bound, so later changes to those values are not shown.
 */
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Core.Converters;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.Model;
using Xamarin.Forms;

namespace NorraRia.Mobile.Views.Controls
{
    public class AlternativeStylistView : ContentView
    {
        /// <summary>
        /// Two-way bindable colour that defaults to the light text colour; its change callback
        /// copies each new value into the private BorderColour field.
        /// </summary>
        public static readonly BindableProperty BorderColourProperty = BindableProperty.Create(nameof(BorderColour), typeof(Color), typeof(AlternativeStylistView),
            ColourExtensions.LightTextColour, BindingMode.TwoWay, null, BorderColourPropertyChanged);

        private Color BorderColour;
        public AlternativeStylistView(StylistInformationViewModel stylistInformationViewModel)
        {
            // Must be set before knownAsLabel is built, because ViewModel reads BindingContext
            // and would be null otherwise.
            BindingContext = stylistInformationViewModel;

            // Text is assigned once from the view model, not bound, so a later change to KnownAs
            // leaves this label unchanged.
            var knownAsLabel = new Label
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                Text = ViewModel.KnownAs,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = ColourExtensions.TextColour,
            };

            // The name takes the remaining width in column 0, and column 1 is fixed at 30 units
            // for the icon; the single row is a fixed 15 units tall.
            var selectionGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition() { Width = GridLength.Star },
                    new ColumnDefinition(){ Width = new GridLength(30) }
                },
                RowDefinitions = new RowDefinitionCollection()
                {
                    new RowDefinition()
                    {
                        Height =  new GridLength(15, GridUnitType.Absolute),
                    },
                },
            };

            // Green icon meant for the selected state; its visibility is bound to Selected further
            // down.
            var selectedLabel = new FontAwesomeIcon("\uF058")
            {
                FontSize = 17,
                Margin = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                TextColor = ColourExtensions.Green,
            };

            // Icon for the unselected state, drawn in the unselected colour.
            var unselectedLabel = new FontAwesomeIcon("\uF111")
            {
                FontSize = 17,
                Margin = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                TextColor = ColourExtensions.UnselectedColour
            };


            // The inverse converter gives this icon the opposite visibility to selectedLabel, so
            // both can share one cell without overlapping visibly.
            unselectedLabel.SetBinding(IsVisibleProperty, "Selected", BindingMode.Default, new InverseBooleanConverter());
            selectedLabel.SetBinding(IsVisibleProperty, "Selected");
            // The name goes in column 0, and both icons are stacked in the same cell of column 1;
            // only the visibility bindings decide which one shows.
            selectionGrid.Children.Add(knownAsLabel, 0, 0);
            selectionGrid.Children.Add(selectedLabel, 1, 0);
            selectionGrid.Children.Add(unselectedLabel, 1, 0);

            var content = new StackLayout
            {
                Padding = new Thickness(10, 10, 10, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { selectionGrid}
            };

            // Second row with two equal-width columns: the stylist level on the left and, when
            // prices are enabled, the price on the right.
            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition(){ Width = GridLength.Star },
                    new ColumnDefinition() { Width = GridLength.Star}
                },
                RowDefinitions = new RowDefinitionCollection()
                {
                    new RowDefinition()
                    {
                        Height =  new GridLength(15, GridUnitType.Absolute),
                    },
                },
                Children =
                {
                    new Label
                    {
                        FontFamily = FontExtensions.GetMontserratRegularFont(),
                        Text = stylistInformationViewModel.StylistLevel,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                        TextColor = ColourExtensions.LightTextColour
                    },
                }
            };

            // When App.ShowPrices is false, the right-hand column of the second row stays empty.
            if (App.ShowPrices)
            {
                // The N format adds group separators and the culture's decimal places, so under
                // en-GB a price of 1234.5 becomes "£1,234.50".
                grid.Children.Add(new Label
                {
                    FontFamily = FontExtensions.GetMontserratRegularFont(),
                    Text = $"£{stylistInformationViewModel.Price:N}",
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                    TextColor = ColourExtensions.LightTextColour,
                }, 1, 0);
            }


            // The whole level and price row is added only when a level exists, so a stylist with
            // an empty level shows no price even when prices are enabled.
            if (!string.IsNullOrEmpty(stylistInformationViewModel.StylistLevel))
            {
                content.Children.Add(grid);
            }

            // White card with a bottom margin of 10, which spaces out cards stacked one after
            // another.
            var frame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 5,
                Padding = new Thickness(1, 1, 1, 1),
                Margin = new Thickness(0, 0, 0, 10),
                BackgroundColor = Color.White,
                HasShadow = false,
                Content = content
            };

            // The border colour comes from the view model's Color property, not from
            // BorderColourProperty on this view.
            frame.SetBinding(Frame.BorderColorProperty, "Color");

            // The recogniser sits on the frame, so a tap anywhere on the card toggles the
            // selection.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += StylistOnTapGestureRecognizerTapped;
            frame.GestureRecognizers.Add(tapGestureRecognizer);

            Content = frame;
        }

        private void StylistOnTapGestureRecognizerTapped(object sender, System.EventArgs e)
        {
            // Toggles rather than sets, so a second tap deselects; this relies on BindingContext
            // still being a StylistInformationViewModel.
            ViewModel.Selected = !ViewModel.Selected;
        }

        private static void BorderColourPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // The callback is static, so the instance whose field is updated comes from the
            // bindable argument.
            var control = (AlternativeStylistView)bindable;
            control.BorderColour = (Color) newvalue;
        }


        /// <summary>
        /// Typed view of BindingContext that yields null if the context has been replaced by an
        /// object of another type.
        /// </summary>
        private StylistInformationViewModel ViewModel => BindingContext as StylistInformationViewModel;
    }

}
