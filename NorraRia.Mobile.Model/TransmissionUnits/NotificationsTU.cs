/*
 * Holds a list of push notifications, each with its ids, its text, read and deleted flags and the
 * time it was created.
 */
using System;
using System.Collections.Generic;

namespace NorraRia.Mobile.Model.TransmissionUnits
{
    public class NotificationsTU
    {
        public List<NotificationTU> Notifications { get; set; }
    }

    public class NotificationTU
    {
        public int MobileAppPushNotificationId { get; set; }
        public int MobileAppUserSalonNotificationId { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public bool HasBeenRead { get; set; }
        public bool Deleted { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
