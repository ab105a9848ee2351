/*
 * Shows the bound view model's notifications as a scrolling stack of views, newest first. The
 * stack is rebuilt whenever the bound Notifications value changes or the app sends a
 * "ProcessNotificationReceived" message. Each notification is wrapped in a NotificationViewModel,
 * and the page listens to its PropertyChanged events. A "HasBeenRead" or "Deleted" change sends a
 * read receipt through App.ApiService. A "Deleted" change also removes the notification from the
 * view model's list and its view from the stack. Removing the last one rebuilds the page so the
 * empty placeholder appears.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NorraRia.Mobile.Classes.Controls;
using NorraRia.Mobile.Classes.Navigation;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.PageViewModels;
using NorraRia.Mobile.Views.Controls;
using Xamarin.Forms;

namespace NorraRia.Mobile.Views.Pages
{
    [RegisterViewModel(typeof(NotificationsViewModel))]
    public class NotificationsPage : BasePage
    {
        private readonly StackLayout _stackLayout;
        private List<Notification> Notifications;
        
        public NotificationsPage() : base()
        {
            Title = "Notifications";

            // Any change to the bound value runs NotificationsPropertyChanged, which rebuilds the
            // stack from ViewModel.Notifications.
            this.SetBinding(NotificationsProperty, "Notifications");
            
            var activityIndicator = new NorraRiaActivityIndicator
            {
                HeightRequest = 60,
                WidthRequest = 60,
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent,
                Color = ColourExtensions.ActivityIndicatorColor,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The indicator is a child of the stack, so the first RefreshNotifications clears it
            // away and later IsLoading changes no longer show it.
            activityIndicator.SetBinding(IsVisibleProperty, "IsLoading");
            activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");
            
            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20, 20, 20, 20),
                Content = _stackLayout = new StackLayout
                {
                    Spacing = 0,
                    Padding = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(0, 0, 0, 20),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children = {activityIndicator}
                }
            };
            
            Content = new Frame
            {
                BackgroundColor = ColourExtensions.Background,
                HasShadow = false,
                Margin = new Thickness(0, 0, 0, 20),
                Padding = new Thickness(0, 0, 0, 0),
                Content = scrollView
            };
            
            // The string[] payload is ignored. After Reload returns, the page redraws from
            // whatever ViewModel.Notifications then holds.
            MessagingCenter.Subscribe<App, string[]>(
                this,
                "ProcessNotificationReceived",
                (sender, values) =>
                {
                    ViewModel.Reload();
                    RefreshNotifications();
                });
        }

        /// <summary>
        /// Defaults to null and binds two-way. Its change callback is the only path, besides the
        /// message, that triggers a rebuild.
        /// </summary>
        public static readonly BindableProperty NotificationsProperty = 
            BindableProperty.Create(
                "Notifications", 
                typeof(List<Notification>), 
                typeof(NotificationsPage),
                null,
                BindingMode.TwoWay,
                propertyChanged: NotificationsPropertyChanged);

        private NotificationsViewModel ViewModel => BindingContext as NotificationsViewModel;

        private void RefreshNotifications()
        {
            // Clearing comes before the null check, so a missing view model or list leaves the
            // page blank, with no placeholder and no indicator.
            _stackLayout.Children.Clear();

            if (ViewModel?.Notifications == null)
            {
                return;
            }
            
            if (ViewModel.Notifications.Count == 0)
            {
                // An empty but non-null list shows a placeholder instead of an empty stack.
                _stackLayout.Children.Add(new AlternativeNoNotificationsView());
            }
            else
            {
                // Notifications created at 10:00, 09:00 and 11:00 are added in the order 11:00,
                // 10:00, 09:00.
                foreach (var notification in ViewModel.Notifications.OrderByDescending(x => x.CreatedDate))
                {
                    var vm = new NotificationViewModel(notification);
                    // Each rebuild creates new wrappers, and each new wrapper gets this handler.
                    vm.PropertyChanged += NotificationViewModelOnPropertyChanged;

                    var notificationView = new AlternativeNotificationView(vm);
                    
                    _stackLayout.Children.Add(notificationView);
                }
            }
        }

        private void NotificationViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is NotificationViewModel))
            {
                return;
            }
            
            // Only these two property names lead to server calls or removal. All other changes are
            // ignored.
            if (!e.PropertyName.Equals("Deleted") && !e.PropertyName.Equals("HasBeenRead"))
            {
                return;
            }

            var vm = (NotificationViewModel)sender;

            // The receipt is sent both for a read notification and for a deleted one, using the
            // stored mobile number and the salon's customer id.
            App.ApiService.NotificationReadReceiptAsync(
                App.CurrentLocalStorage.MobileNumber,
                ViewModel.Salon.CustomerId,
                vm.Notification);
            
            // A "HasBeenRead" change ends here, after the receipt.
            if (!e.PropertyName.Equals("Deleted"))
            {
                return;
            }
            
            // Matching views are gathered first and removed in a second loop, so the Children
            // collection is not changed while it is being enumerated.
            var viewsToRemove = new List<View>();
            
            ViewModel.Notifications.Remove(vm.Notification);

            foreach (var view in _stackLayout.Children)
            {
                if (view is AlternativeNotificationView alternativeNotificationView)
                {
                    if (alternativeNotificationView.ViewModel.Notification.MobileAppUserSalonNotificationId.Equals(vm.MobileAppPushNotificationId))
                    {
                        viewsToRemove.Add(view);
                    }
                }
            }

            if (viewsToRemove.Any())
            {
                foreach (var view in viewsToRemove)
                {
                    _stackLayout.Children.Remove(view);
                }
            }
            
            // When the deleted notification was the last one, the rebuild shows the empty-list
            // placeholder.
            if(!ViewModel.Notifications.Any())
            {
                RefreshNotifications();
            }
        }
        
        /// <summary>
        /// This static callback is shared by every page instance, so it casts the bindable back to
        /// the page that owns the property.
        /// </summary>
        private static void NotificationsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((NotificationsPage)bindable).RefreshNotifications();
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
