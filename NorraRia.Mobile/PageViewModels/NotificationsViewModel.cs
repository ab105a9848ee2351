/*
 * Lists stored notifications for one salon and wraps each one for display. NotificationsViewModel
 * reads the list from App.Database by the salon's CustomerId, blocking on the query in both the
 * constructor and Reload, which differ only in the flag they pass. NotificationViewModel exposes
 * one Notification and writes HasBeenRead and Deleted straight through to it. It saves delete and
 * mark-as-read actions to the database before resetting that customer's badge icon.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using NorraRia.Mobile.Core;
using NorraRia.Mobile.Model;
using Xamarin.Forms;

namespace NorraRia.Mobile.PageViewModels
{
    public class NotificationsViewModel : PageViewModel
    {
        private List<Notification> _notifications;
        private Salon _salon;

        public NotificationsViewModel(Salon salon)
         {
             Title = "Notifications";
             // Salon must be assigned before the query, which reads _salon.CustomerId. Result
             // waits for the database before the constructor returns.
             Salon = salon;
             Notifications = App.Database.ListNotificationsAsync(_salon.CustomerId, false).Result;
         }

         public List<Notification> Notifications
         {
             get => _notifications;
             set
            {
                try
                {
                    if (value == _notifications)
                        return;

                    _notifications = value;
                    OnPropertyChanged(nameof(Notifications));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
         }

        /// <summary>
        /// Runs the same query as the constructor but passes true. The returned list replaces the
        /// old one, and the setter notifies when the instance differs.
        /// </summary>
        public void Reload()
        {
            Notifications = App.Database.ListNotificationsAsync(_salon.CustomerId, true).Result;
        }

        public Salon Salon
        {
            get => _salon;
            set
            {
                try
                {
                    if (value == _salon)
                        return;

                    _salon = value;
                    OnPropertyChanged(nameof(Salon));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }
    }

    /// <summary>
    /// Raises PropertyChanged itself instead of deriving from PageViewModel. The wrapped
    /// Notification is a public field, and the HasBeenRead and Deleted setters change it in place,
    /// so every holder of that object sees those changes.
    /// </summary>
    public class NotificationViewModel : INotifyPropertyChanged
    {
        public Notification Notification;
        private System.Windows.Input.ICommand _deleteCommand;
        private bool _isVisible;
        private System.Windows.Input.ICommand _markAsReadCommand;

        public NotificationViewModel(Notification notification)
        {
            Notification = notification;
            // A row starts hidden when its notification is already marked deleted. After that,
            // IsVisible changes independently of Deleted.
            IsVisible = !Deleted;
        }

        public System.Windows.Input.ICommand DeleteCommand
        {
            get
            {
                return _deleteCommand ?? (_deleteCommand = new Command(HandleDelete));
            }
        }

        public System.Windows.Input.ICommand MarkAsReadCommand
        {
            get
            {
                return _markAsReadCommand ?? (_markAsReadCommand = new Command(HandleMarkAsRead));
            }
        }

        public int NotificationId => Notification.NotificationId;
        public int MobileAppPushNotificationId => Notification.MobileAppPushNotificationId;
        public int MobileAppUserSalonNotificationId => Notification.MobileAppUserSalonNotificationId;
        public string Body => Notification.Body;
        public string Title => Notification.Title;
        public bool HasBeenRead
        {
            get => Notification.HasBeenRead;
            set
            {
                if (Notification.HasBeenRead == value)
                    return;

                Notification.HasBeenRead = value;
                OnPropertyChanged(nameof(HasBeenRead));
            }
        }
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible == value)
                    return;

                _isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }
        public bool Deleted
        {
            get => Notification.Deleted;
            set
            {
                if (Notification.Deleted == value)
                    return;

                Notification.Deleted = value;
                OnPropertyChanged(nameof(Deleted));
            }
        }
        public DateTime CreatedDate => Notification.CreatedDate;

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private async void HandleDelete()
        {
            //Immediately hide the actual view
            IsVisible = false;
            // Read before the record is deleted and used afterwards to reset that customer's
            // badge.
            var customerId = Notification.CustomerId;

            await App.Database.DeleteNotificationAsync(Notification);
            App.ResetBadgeIcon(customerId);
            OnPropertyChanged(nameof(Deleted));
            OnPropertyChanged(nameof(HandleDelete));
        }
        
        /// <summary>
        /// The flag is set on the Notification before it is saved, and the badge reset follows the
        /// save. HasBeenRead is raised again at the end, which also covers an already-read
        /// notification, where the setter returned without notifying.
        /// </summary>
        private async void HandleMarkAsRead()
        {
            HasBeenRead = true;
            await App.Database.SaveNotificationAsync(Notification);
            App.ResetBadgeIcon(Notification.CustomerId);
            OnPropertyChanged(nameof(HasBeenRead));
        }
    }
}
