namespace NorraRia.Mobile.Classes
{
    /// <summary>
    /// A push notification as the device hands it to App.NotificationReceived.
    /// </summary>
    public class NotificationInfo
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public int CustomerId { get; set; }
    }
}
