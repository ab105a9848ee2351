/*
 * Local SQLite store for notifications, used through an async sqlite-net connection.
 * EnsureNotificationsAsync merges a batch from the cloud by inserting only notifications whose
 * salon notification id is not yet stored. Rows that already exist are left alone, so local read
 * and deleted flags are kept. Queries filter by customer. Deletion only sets flags and saves; it
 * does not remove the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;

namespace NorraRia.Mobile.Model
{
    public class NotificationDatabase
    {
        private readonly SQLiteAsyncConnection _database;

        public NotificationDatabase(string dbPath)
        {
            _database = new SQLiteAsyncConnection(dbPath);
            // Blocks the calling thread until the table exists, creating it if needed, so later
            // queries can rely on it.
            _database.CreateTableAsync<Notification>().Wait();
        }

        /// <summary>
        /// Includes deleted rows; same result as ListNotificationsAsync with includeDeleted true.
        /// </summary>
        public Task<List<Notification>> GetNotificationsAsync(int customerId) => _database.Table<Notification>().Where(x => x.CustomerId.Equals(customerId)).ToListAsync();

        public async Task EnsureNotificationsAsync(int customerId, TransmissionUnits.NotificationsTU cloudNotifications)
        {
            foreach (var cloudNotification in cloudNotifications.Notifications)
            {
                // Looks up each item one at a time, in sequence. The lookup matches on the salon
                // notification id alone, not on customer.
                var notification = await GetNotificationByMobileAppUserSalonNotificationIdAsync(cloudNotification.MobileAppUserSalonNotificationId);
                if (notification == null)
                {
                    // A new row takes the cloud's read and deleted state as it is. Its
                    // NotificationId stays 0, so the save below inserts it.
                    notification = new Notification
                    {
                        CustomerId = customerId,
                        Title = cloudNotification.Title,
                        Body = cloudNotification.Body,
                        Deleted = cloudNotification.Deleted,
                        MobileAppUserSalonNotificationId = cloudNotification.MobileAppUserSalonNotificationId,
                        MobileAppPushNotificationId = cloudNotification.MobileAppPushNotificationId,
                        HasBeenRead = cloudNotification.HasBeenRead,
                        CreatedDate = cloudNotification.CreatedDate
                    };

                    await SaveNotificationAsync(notification);
                }
            }
        }

        public Task<Notification> GetNotificationAsync(int id)
        {
            return _database.Table<Notification>()
                .FirstOrDefaultAsync(i => i.NotificationId.Equals(id));
        }

        public Task<List<Notification>> ListNotificationsAsync(int customerId, bool includeDeleted)
        {
            if (!includeDeleted)
            {
                return _database.Table<Notification>()
                    .Where(x => x.CustomerId.Equals(customerId) && !x.Deleted)
                    .ToListAsync();
            }

            return _database.Table<Notification>().Where(x => x.CustomerId.Equals(customerId)).ToListAsync();
        }


        public Task<int> CountNotReadNotificationsAsync(int customerId)
        {
            // Counts rows that are neither deleted nor read. For example, rows flagged (read, not
            // deleted), (unread, deleted) and (unread, not deleted) give 1.
            return _database.Table<Notification>()
                .Where(x => x.CustomerId.Equals(customerId) && !x.Deleted && !x.HasBeenRead).CountAsync();
        }

        public Task<Notification> GetNotificationByMobileAppUserSalonNotificationIdAsync(int id)
        {
            return _database.Table<Notification>()
                .FirstOrDefaultAsync(i => i.MobileAppUserSalonNotificationId.Equals(id));
        }

        public Task<int> SaveNotificationAsync(Notification notification)
        {
            // Zero means the row was never inserted. Any other id updates the row with that
            // primary key.
            if (notification.NotificationId.Equals(0))
            {
                return _database.InsertAsync(notification);
            }

            return _database.UpdateAsync(notification);
        }

        public Task<int> DeleteNotificationAsync(Notification notification)
        {
            // Changes the caller's object and then saves it. The row stays in the table and is
            // only hidden by queries that exclude deleted rows.
            notification.Deleted = true;
            notification.HasBeenRead = true;
            return SaveNotificationAsync(notification);
        }
    }
}
