/*
 * A labelled information row: an icon on the left, a small header above a value, and an optional
 * separator underneath. The value comes from TitleText, whose change callback writes the value
 * label and hides the whole row when the value becomes null.
 */
using System.Windows.Input;
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Core.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace NorraRia.Mobile.Views.Controls
{
    public class InfoPaneltem : ContentView
    {

        /// <summary>
        /// Written only by the TitleText change callback after construction.
        /// </summary>
        private Label _bindableLabel { get; }

        public string TitleText
        {
            get => (string) GetValue(TitleTextProperty);
            set => SetValue(TitleTextProperty, value);
        }

        public ICommand Tap { get; set; }

        /// <summary>
        /// Default is an empty string, and the callback runs only when the value changes from it,
        /// so until a value arrives the row stays visible with a blank value label.
        /// </summary>
        public static readonly BindableProperty TitleTextProperty = BindableProperty.Create
        (
            nameof(TitleText),
            typeof(string),
            typeof(InfoPaneltem),
            "",
            BindingMode.TwoWay,
            propertyChanged: TitleTextPropertyChanged
        );


        public InfoPaneltem(string fontAwesomeIcon, string headerText, bool hasSeparator)
        {

            Grid grid;
            // With a separator the grid gets a third row of 35 units; both layouts share the
            // 35-unit icon column and a star column for the text.
            if (hasSeparator)
            {
                grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition{Width = new GridLength(35)},
                    new ColumnDefinition{Width = GridLength.Star},
                },
                    RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition{Height = new GridLength(10, GridUnitType.Absolute)},
                    new RowDefinition{Height = new GridLength(10, GridUnitType.Absolute)},
                    new RowDefinition{Height= new GridLength(35, GridUnitType.Absolute)},
                },
                    ColumnSpacing = 5,
                    RowSpacing = 0,
                };
            }
            else
            {
                grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ColumnDefinitions = new ColumnDefinitionCollection
                     {
                         new ColumnDefinition{Width = new GridLength(35)},
                         new ColumnDefinition{Width = GridLength.Star}
                     },
                    RowDefinitions = new RowDefinitionCollection
                     {
                         new RowDefinition{Height = new GridLength(10, GridUnitType.Absolute)},
                         new RowDefinition{Height= new GridLength(10, GridUnitType.Absolute)},
                     },
                    ColumnSpacing = 5,
                    RowSpacing = 0,
                };
            }


            var fontAwesomeIconView = new FontAwesomeIcon(fontAwesomeIcon)
            {
                FontSize = 20,
                TextColor = ColourExtensions.LightTextColour,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };
            grid.Children.Add(fontAwesomeIconView, 0, 0);
            // The icon spans rows 0 and 1, so it sits beside both the header and the value.
            Grid.SetRowSpan(fontAwesomeIconView, 2);

            grid.Children.Add(
                new Label
                {
                    Text = headerText,
                    FontFamily = FontExtensions.GetMontserratRegularFont(),
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                    TextColor = ColourExtensions.LightTextColour,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                },
                1, 0);


            // Created before SetBinding below because the change callback writes to this label and
            // the binding may apply a value at once.
            _bindableLabel = new Label
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColourExtensions.TextColour,
            };
            // The binding source is this row's own binding context, so TitleText is resolved
            // against whatever context the row inherits.
            this.SetBinding(TitleTextProperty, nameof(TitleText));

            grid.Children.Add(_bindableLabel, 1, 1);

            if (hasSeparator)
            {
                var separator = new Separator
                {
                    Margin = new Thickness(0, 10, 0, 10)
                };

                // Placed at row index 3 and spanning both columns so the line runs under the icon
                // as well as the text.
                grid.Children.Add(separator, 0, 3);
                Grid.SetColumnSpan(separator, 2);
            }

            Content = grid;
        }



        /// <summary>
        /// Example: null gives IsVisible false with the label text "Missing info"; "Monday" gives
        /// IsVisible true and the label text "Monday"; non-string values are shown through
        /// ToString.
        /// </summary>
        private static void TitleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var label = (InfoPaneltem)bindable;

            // A null value hides the row and a later non-null value shows it again.
            label.IsVisible = newValue != null;

            label._bindableLabel.Text = newValue == null ? "Missing info" : newValue.ToString();

        }

    }
}
