/*
 * Builds a month calendar page entirely in code and hands all date logic to the view model bound
 * as BindingContext. A header grid holds previous and next buttons, the month label and the
 * weekday names, and DaysGrid below it receives day controls that the view model supplies. A
 * loading spinner sits over the calendar card, and the shared IsLoading flag decides whether the
 * spinner or the day grid is visible. Each time the page appears, the day views are added, any
 * pending booking id from App is applied and dates are loaded; each time it disappears, the grid
 * is emptied and loading is set again. BindingContext must be set before the page appears, or
 * those steps do nothing.
 */
using System;

using Xamarin.Forms;
using NorraRia.Mobile.Core.Converters;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.Views.Controls;
using NorraRia.Mobile.PageViewModels;
using NorraRia.Mobile.Classes.Navigation;

using System.Linq;
using NorraRia.Mobile.Classes;


namespace NorraRia.Mobile.Views.Pages
{
	/// <summary>
	/// Ties this page to SelectDatePageViewModel, which the bindings below expect as BindingContext
	/// ("IsLoading", "PreviousEnabled", "NextEnabled", MonthAndYear, ReturnToMainPageCommand).
	/// </summary>
	[RegisterViewModel(typeof(SelectDatePageViewModel))]
	public class DateSelectorPage : BasePage
	{
        /// <summary>
        /// Seven equal columns, Sunday to Saturday, and six rows for the weeks of a month. It is
        /// filled in OnAppearing and emptied in OnDisappearing. Its children are added without a
        /// row or column, so each day view keeps whatever Grid.Row and Grid.Column it already
        /// carries, or lands at 0,0 if it carries none.
        /// </summary>
        public readonly Grid DaysGrid;
        /// <summary>
        /// Assigned once in the constructor and placed in column 6 of the header row.
        /// </summary>
        public FontAwesomeButton NextBtn;		

		public DateSelectorPage()
		{
            this.Title = "Select Date";

            // The header uses the same seven star columns as DaysGrid, so each weekday label lines
            // up over its column of days. Row 0 (height 60) holds the buttons and the month label,
            // and row 1 (Auto) holds the weekday names.
            var grid = new Grid
            {
                ColumnSpacing = 2,
                RowSpacing = 2,
                Padding = new Thickness(5, 0, 5, 0),
                Margin = new Thickness(5, 5, 5, 5),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition {Width = GridLength.Star},
                        new ColumnDefinition {Width = GridLength.Star},
                        new ColumnDefinition {Width = GridLength.Star},
                        new ColumnDefinition {Width = GridLength.Star},
                        new ColumnDefinition {Width = GridLength.Star},
                        new ColumnDefinition {Width = GridLength.Star},
                        new ColumnDefinition {Width = GridLength.Star}
                    },
                RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition {Height=60},
                        new RowDefinition {Height=GridLength.Auto},
                    }
            };

            // Six rows of 60 give 6 × 60 = 360, which matches HeightRequest here and on
            // stackWithSpacing. Changing the row count or height means changing both.
            DaysGrid = new Grid
            {
                ColumnSpacing = 5,
                RowSpacing = 0,
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 360,
                VerticalOptions = LayoutOptions.StartAndExpand,
                ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition {Width = GridLength.Star},
                        new ColumnDefinition {Width = GridLength.Star},
                        new ColumnDefinition {Width = GridLength.Star},
                        new ColumnDefinition {Width = GridLength.Star},
                        new ColumnDefinition {Width = GridLength.Star},
                        new ColumnDefinition {Width = GridLength.Star},
                        new ColumnDefinition {Width = GridLength.Star}
                    },
                RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition {Height=60},
                        new RowDefinition {Height=60},
                        new RowDefinition {Height=60},
                        new RowDefinition {Height=60},
                        new RowDefinition {Height=60},
                        new RowDefinition {Height=60}
                    }
            };

            // Hidden while IsLoading is true. The indicator is bound to the same property the
            // other way round, so the day grid and the spinner never show together.
            DaysGrid.SetBinding(IsVisibleProperty, "IsLoading", BindingMode.Default, new InverseBooleanConverter());

            // Wraps DaysGrid with a matching fixed height, so the calendar area keeps its size
            // whether or not the grid is visible.
            var stackWithSpacing = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(0, 0, 0, 0),
                HeightRequest = 360,
                Spacing = 0
            };
            stackWithSpacing.Children.Add(DaysGrid);

            // A single column with two Auto rows: the header stack goes in row 0 and the day area
            // in row 1.
            var gridWithSpacing = new Grid
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(5, 0, 5, 5),
                Margin = new Thickness(0, 5, 0, 0),
                ColumnSpacing = 5,
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                MinimumHeightRequest = 400,
                ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition {Width = GridLength.Star}
                    },
                RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition {Height=GridLength.Auto},
                        new RowDefinition {Height=GridLength.Auto}
                    }
            };

			var stackWithButtons = new StackLayout
			{
				Spacing = 0
			};

			// The height is 45 on Android and 30 on other platforms. The next button below uses
			// the same values so the two stay the same size.
			var btnPrevious = new FontAwesomeButton("\uF104")
			{
				TextColor = ColourExtensions.TextColour,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
				CornerRadius = 5,
				BackgroundColor = Color.White,
				Padding = new Thickness(3, 3, 3, 3),
                HeightRequest = Device.RuntimePlatform == Device.Android ? 45 : 30
            };
            // The view model's PreviousEnabled decides whether the user can move back. The click
            // goes through PreviousClicked, which only forwards to the view model.
            btnPrevious.SetBinding(IsEnabledProperty, "PreviousEnabled");
			btnPrevious.Clicked += PreviousClicked;
            grid.Children.Add(btnPrevious, 0, 0);

			NextBtn = new FontAwesomeButton("\uF105")
			{
				TextColor = ColourExtensions.TextColour,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
				CornerRadius = 5,
				BackgroundColor = Color.White,
				Padding = new Thickness(3, 3, 3, 3),
                HeightRequest = Device.RuntimePlatform == Device.Android ? 45 : 30
            };
            // Mirrors the previous button, using NextEnabled and NextClicked.
            NextBtn.SetBinding(IsEnabledProperty, "NextEnabled");
			NextBtn.Clicked += NextClicked;

            var lblMonth = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = ColourExtensions.TextColour,
                Margin = new Thickness(0, 5, 0, 5)
            };
            // Binding by nameof means that renaming MonthAndYear in the view model breaks the
            // build here instead of silently leaving the label empty.
            lblMonth.SetBinding(Label.TextProperty, nameof(SelectDatePageViewModel.MonthAndYear));

            // Column 1 with a span of 5 covers columns 1 through 5, which is exactly the space
            // between the previous button in column 0 and the next button in column 6.
            grid.Children.Add(lblMonth, 1, 0);
            Grid.SetColumnSpan(lblMonth, 5);
            grid.Children.Add(NextBtn, 6, 0);

            // Weekday labels run from Sun in column 0 to Sat in column 6. Day views placed in
            // DaysGrid must use the same mapping to fall under the right name.
            grid.Children.Add(
                new Label
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontFamily = FontExtensions.GetMontserratRegularFont(),
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = ColourExtensions.TextColour,
                    Text = "Sun"
                }, 0, 1);

            grid.Children.Add(
                new Label
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontFamily = FontExtensions.GetMontserratRegularFont(),
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = ColourExtensions.TextColour,
                    Text = "Mon"
                }, 1, 1);

            grid.Children.Add(
                new Label
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontFamily = FontExtensions.GetMontserratRegularFont(),
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = ColourExtensions.TextColour,
                    Text = "Tue"
                }, 2, 1);

            grid.Children.Add(
                new Label
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontFamily = FontExtensions.GetMontserratRegularFont(),
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = ColourExtensions.TextColour,
                    Text = "Wed"
                }, 3, 1);

            grid.Children.Add(
                new Label
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontFamily = FontExtensions.GetMontserratRegularFont(),
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = ColourExtensions.TextColour,
                    Text = "Thu"
                }, 4, 1);

            grid.Children.Add(
                new Label
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontFamily = FontExtensions.GetMontserratRegularFont(),
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = ColourExtensions.TextColour,
                    Text = "Fri"
                }, 5, 1);

            grid.Children.Add(
                new Label
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontFamily = FontExtensions.GetMontserratRegularFont(),
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = ColourExtensions.TextColour,
                    Text = "Sat"
                }, 6, 1);

			// The header grid sits in a stack with no spacing, and that stack becomes row 0 of
			// gridWithSpacing.
			stackWithButtons.Children.Add(grid);

            gridWithSpacing.Children.Add(stackWithButtons, 0, 0);
			gridWithSpacing.Children.Add(stackWithSpacing, 0, 1);

            // The button comes from BasePage. Its command is bound by name, so tapping it runs the
            // view model's ReturnToMainPageCommand.
            var btnCancel = GetCancelButton(ColourExtensions.Red, "Cancel");
            btnCancel.SetBinding(Button.CommandProperty, nameof(SelectDatePageViewModel.ReturnToMainPageCommand));


            // Lets the spinner be drawn over the calendar card rather than stacked below it.
            var absoluteLayout = new AbsoluteLayout
            {
                MinimumHeightRequest = 400
            };

            var indicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = ColourExtensions.LightTextColour,
                Margin = new Thickness(10, 50, 10, 10)
            };

            AbsoluteLayout.SetLayoutFlags(gridWithSpacing, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(gridWithSpacing, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            // With PositionProportional, the position 0.5, 0.5 is a fraction of the layout's size,
            // so the spinner's centre point sits in the middle of the card while its size stays
            // automatic.
            AbsoluteLayout.SetLayoutFlags(indicator, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(indicator, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // The frame is added before the indicator, so the indicator is drawn on top of it.
            absoluteLayout.Children.Add(new Frame
            {
                CornerRadius = 5,
                BackgroundColor = Color.White,
                BorderColor = Color.White,
                Margin = new Thickness(15, 20, 15, 20),
                VerticalOptions = LayoutOptions.FillAndExpand,
                MinimumHeightRequest = 400,
                HasShadow = false,
                Padding = new Thickness(1),
                Content = gridWithSpacing
            });
            absoluteLayout.Children.Add(indicator);

            // IsRunning and IsVisible both follow IsLoading, so the spinner animates only while it
            // can be seen.
            indicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");
            indicator.SetBinding(IsVisibleProperty, "IsLoading");

            var mainLayout = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0, 0, 0, 20),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                MinimumHeightRequest = 400
            };
            // The card comes first and the cancel button sits below it in the page's vertical
            // stack.
            mainLayout.Children.Add(absoluteLayout);
            mainLayout.Children.Add(btnCancel);
            Content = mainLayout;
        }

        /// <summary>
        /// Does nothing if BindingContext is not a SelectDatePageViewModel. Otherwise it sets
        /// IsLoading first, which shows the spinner and hides the days, and then passes the id to
        /// the view model.
        /// </summary>
        public void SetPendingBookingId(int pendingBookingId)
        {
            if (ViewModel == null) {
                return;
            }
            ViewModel.IsLoading = true;
            ViewModel.SetPendingBookingId(pendingBookingId);
        }

        /// <summary>
        /// The as cast yields null when BindingContext is unset or of another type. The public
        /// methods and OnAppearing check for that null before touching the view model.
        /// </summary>
        private SelectDatePageViewModel ViewModel
        {
            get => BindingContext as SelectDatePageViewModel;
        }

        /// <summary>
        /// Runs on every appearance, not just the first, so it must be paired with OnDisappearing
        /// clearing DaysGrid.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Any exception here is written to the console and swallowed, and loading is cleared,
            // so the page stays open with whatever state it reached.
            try
            {
                // The timer is stopped before the null check, so it stops even when no view model
                // is bound.
                App.StopCountDownTimer();
                if (ViewModel == null) {
                    return;
                }
                // Every view in CalendarDayViews is added each time the page appears.
                // OnDisappearing clears the grid so the same views are not added a second time on
                // the next appearance.
                foreach (var viewDayControl in ViewModel.CalendarDayViews)
                {
                    DaysGrid.Children.Add(viewDayControl);
                }

                // Shows the spinner and hides the day grid while the dates are fetched.
                ViewModel.IsLoading = true;

                // Only a positive App.PendingBookingId counts as pending. For example, 42 hides
                // the days and passes 42 to the view model, while 0 skips the step entirely.
                if (App.PendingBookingId > 0)
                {
                    ViewModel.ShowDays = false;
                    ViewModel.SetPendingBookingId(App.PendingBookingId);
                }

                // Runs whenever a view model is bound, whether or not a pending booking id was
                // applied.
                ViewModel.LoadDates();
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
                ViewModel.IsLoading = false;
            }
		}

        /// <summary>
        /// Passes the original sender and event args through unchanged, so the view model sees the
        /// button as the sender.
        /// </summary>
        void PreviousClicked(object sender, EventArgs e)
        {
            ViewModel.PreviousClicked(sender, e);
        }

        /// <summary>
        /// Same forwarding as PreviousClicked, for the next button.
        /// </summary>
        void NextClicked(object sender, EventArgs e)
        {
            ViewModel.NextClicked(sender, e);
        }

		/// <summary>
		/// Clearing DaysGrid lets OnAppearing add the day views afresh on return. Setting IsLoading
		/// means the spinner shows instead of stale days until the dates are loaded again, and the
		/// countdown timer is stopped here as well.
		/// </summary>
		protected override void OnDisappearing()
        {
            base.OnDisappearing();

            DaysGrid.Children.Clear();
            ViewModel.IsLoading = true;
            App.StopCountDownTimer();
        }		
	}
}
