/*
 * Builds a date label, an empty four-column grid and a cancel button in code, all bound by name to
 * SelectTimePageViewModel once NavigationFrame sets the binding context. The grid takes its time
 * views from the view model's CalendarTimeViews each time the page appears and is emptied each
 * time it disappears.
 */
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Classes.Navigation;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.PageViewModels;
using Xamarin.Forms;

namespace NorraRia.Mobile.Views.Pages
{
    /// <summary>
    /// The free start times of the chosen day, four to a row; picking one moves on to confirmation.
    /// </summary>
    [RegisterViewModel(typeof(SelectTimePageViewModel))]
    public class TimeSelectorPage : BasePage
    {
        private readonly Grid _timesGrid;

        public TimeSelectorPage()
        {
            this.Title = "Select Time";

            var dateLabel = new Label
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = ColourExtensions.TextColour,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 5, 0, 5)
            };
            dateLabel.SetBinding(Label.TextProperty, nameof(SelectTimePageViewModel.SelectedDateAsString));

            // Four star columns split the width evenly. No rows are defined, so each added view
            // goes where its own Grid.Row and Grid.Column put it, or to the first cell if these
            // are unset.
            _timesGrid = new Grid
            {
                ColumnSpacing = 5,
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = GridLength.Star},
                    new ColumnDefinition {Width = GridLength.Star},
                    new ColumnDefinition {Width = GridLength.Star},
                    new ColumnDefinition {Width = GridLength.Star}
                }
            };

            var cancelBtn = GetCancelButton(ColourExtensions.Red, "Cancel");
            // The command name resolves against the binding context, so the button does nothing
            // until a SelectTimePageViewModel is bound.
            cancelBtn.SetBinding(Button.CommandProperty, nameof(SelectTimePageViewModel.ReturnToMainPageCommand));

            Content = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0, 0, 0, 20),
                Children =
                {
                    new Frame
                    {
                        CornerRadius = 5,
                        BackgroundColor = Color.White,
                        HasShadow = false,
                        Margin = new Thickness(15, 20, 15, 20),
                        Padding = new Thickness(5),
                        Content = new ScrollView
                        {
                            Content = new StackLayout { Children = { dateLabel, _timesGrid } }
                        }
                    },
                    cancelBtn
                }
            };
        }

        /// <summary>
        /// This is null when the binding context is another type, and OnAppearing then throws on
        /// its loop.
        /// </summary>
        private SelectTimePageViewModel ViewModel => BindingContext as SelectTimePageViewModel;

        /// <summary>
        /// The time views belong to the view model, so they are added while the page shows and taken
        /// off when it goes.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // OnAppearing runs again when a page pushed above this one is popped, so without the
            // Clear in OnDisappearing every view would be added a second time.
            foreach (var calendarTimeView in ViewModel.CalendarTimeViews)
            {
                _timesGrid.Children.Add(calendarTimeView);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _timesGrid.Children.Clear();
        }
    }
}
