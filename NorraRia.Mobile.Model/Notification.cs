/*
 * Row of the local SQLite notification table. NotificationDatabase fills it from notifications
 * received in a cloud batch.
 */
using System;
using SQLite;

namespace NorraRia.Mobile.Model
{
    public class Notification
    {
        /// <summary>
        /// Stays 0 until the row is inserted, when sqlite-net assigns it. SaveNotificationAsync
        /// uses 0 to choose insert over update.
        /// </summary>
        [PrimaryKey, AutoIncrement] public int NotificationId { get; set; }
        public int CustomerId { get; set; }
        public int MobileAppPushNotificationId { get; set; }
        public int MobileAppUserSalonNotificationId { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public bool HasBeenRead { get; set; }
        public bool Deleted { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
