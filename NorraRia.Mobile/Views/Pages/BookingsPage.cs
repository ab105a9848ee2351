/*
 * Lists bookings from its BookingsViewModel as a scrolling stack of booking cards, with a spinner
 * driven by IsLoading. The bindable Bookings property is bound two-way to the context's "Bookings"
 * path, and each change of that value calls RefreshBooking. RefreshBooking rebuilds the whole
 * stack from ViewModel.Bookings. Reloads start from the public Refresh method or from a
 * "ProcessNotificationReceived" message sent by App. Each one starts LoadBookingsAsync without
 * awaiting it and rebuilds at once from whatever list is current.
 */
namespace NorraRia.Mobile.Views.Pages
{
    using System.Collections.Generic;
    using System.Linq;
    using Classes;
    using Classes.Controls;
    using Classes.Navigation;
    using Core.Converters;
    using Core.Extensions;
    using Model;
    using PageViewModels;
    using NorraRia.Mobile.Views.Controls;
    using Xamarin.Forms;

    [RegisterViewModel(typeof(BookingsViewModel))]
    public class BookingsPage : BasePage
    {
        private readonly StackLayout _stackLayout;
        /// <summary>
        /// The handler casts the bindable to BookingsPage, so only a BookingsPage may carry this
        /// property.
        /// </summary>
        public static readonly BindableProperty BookingsProperty = BindableProperty.Create("Bookings", typeof(List<BookingViewModel>), typeof(BookingsPage), default(List<BookingViewModel>), BindingMode.TwoWay, propertyChanged: BookingsPropertyChanged);

        /// <summary>
        /// Ignores oldValue and newValue and redraws from the view model, so the bound value only
        /// serves as a change trigger.
        /// </summary>
        private static void BookingsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var page = (BookingsPage) bindable;
            page.RefreshBooking();
        }

        private BookingsViewModel ViewModel => BindingContext as BookingsViewModel;

        private List<BookingViewModel> Bookings;

        public BookingsPage()
        {
            Title = "Your bookings";

            // The path is resolved against BindingContext, so this binding only starts once a
            // BookingsViewModel is assigned.
            this.SetBinding(BookingsProperty, "Bookings");

            var indicator = new NorraRiaActivityIndicator()
            {
                HeightRequest = 60,
                WidthRequest = 60,
                Margin = new Thickness(0, 50, 0, 0),
                BackgroundColor = Color.Transparent,
                Color = ColourExtensions.ActivityIndicatorColor,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // nameof yields the constant "IsLoading" when compiled, so this line never reads
            // ViewModel, even while BindingContext is still null.
            indicator.SetBinding(IsVisibleProperty, nameof(ViewModel.IsLoading));
            indicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(ViewModel.IsLoading));

            var scrollView = new ScrollView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20, 20, 20, 0),
                Margin = new Thickness(0, 0, 0, 0)
            };

            _stackLayout = new StackLayout()
            {
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            _stackLayout.Children.Add(indicator);

            scrollView.Content = _stackLayout; 

            // Replaces the frame set up by BasePage, so PageContent is not what this page
            // displays.
            Content = new Frame()
            {
                BackgroundColor = ColourExtensions.Background,
                Content = scrollView,
                Padding = new Thickness(0, 0, 0, 0),
                HasShadow = false
            };

            // The string array sent with the message is ignored. The handler needs ViewModel to be
            // non-null, as does Refresh.
            MessagingCenter.Subscribe<App, string[]>(this, "ProcessNotificationReceived", (sender, values) =>
            {
                ViewModel.LoadBookingsAsync();
                RefreshBooking();
            });
        }

        /// <summary>
        /// LoadBookingsAsync is not awaited, so the rebuild below shows the list as it stands
        /// before loading finishes. A later redraw comes through the Bookings binding when the view
        /// model reports its new list.
        /// </summary>
        public void Refresh()
        {
            ViewModel.LoadBookingsAsync();
            RefreshBooking();
        }

        void RefreshBooking()
        {
            // Clearing also removes the activity indicator added in the constructor, so after the
            // first rebuild the stack holds only booking views.
            _stackLayout.Children.Clear();

            // With no view model or a null list the stack is left empty. An empty list instead
            // shows a single "no bookings" view, and the loop below then adds nothing.
            if (ViewModel?.Bookings == null)
            {
                return;
            }

            if (!ViewModel.Bookings.Any())
            {
                _stackLayout.Children.Add(new AlternativeNoBookingsView());
            }

            foreach (var booking in ViewModel.Bookings)
            {
                // Every card gets the same rescheduling and cancellation flags and hour limits
                // from the view model. For example, with three bookings the stack ends up holding
                // three cards that share these settings.
                _stackLayout.Children.Add(new AlternativeBookingView(booking,
                        ViewModel.AllowOnlineBookingRescheduling,
                        ViewModel.AllowOnlineBookingReschedulingUpToHoursBefore,
                        ViewModel.AllowOnlineBookingCancellation,
                        ViewModel.AllowOnlineBookingCancellationUpToHoursBefore)
                );
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
