/*
 * Inserts, pages, counts and marks read the seller's notices. The queries are built from the
 * Select, From and Received fragments of ServiceLink.Notification, so a page and its count filter
 * the same rows.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink.Facade
{
    /// <summary>The seller's notices (the same rows as ServiceLink.Notification's seller lists).</summary>
    public class NotificationFacade
    {
        public int? InsertNotification(Entity.Notification notification, string conn)
        {
            return ServiceLink.Notification.Insert(notification);
        }

        public List<Entity.Notification> Notifications(int profileID, string conn, int pageIndex, int pageSize)
        {
            // The page and NotificationsCount both bind profileID as @p0 and 2 as @p1. pageIndex
            // is 1-based, so pageIndex 3 with pageSize 10 gives OFFSET 20, which is rows 21–30.
            // Rows come newest first, with notificationID breaking ties on the same date.
            return Db.List<Entity.Notification>(ServiceLink.Notification.Select + ServiceLink.Notification.From + ServiceLink.Notification.Received +
                " ORDER BY noti.noticeDate DESC, noti.notificationID DESC LIMIT @p2 OFFSET @p3", profileID, 2, pageSize, (pageIndex - 1) * pageSize);
        }

        public int NotificationsCount(int profileID, string conn)
        {
            return Db.Scalar<int>("SELECT COUNT(*)" + ServiceLink.Notification.From + ServiceLink.Notification.Received, profileID, 2);
        }

        public List<Entity.Notification> GetTopNotifications(int profileID, string conn)
        {
            return ServiceLink.Notification.Top(profileID, 2);
        }

        public int UpdateNotificationsStatus(int notificationID, bool isRead, string conn)
        {
            // isRead is stored as 1 or 0. The result is the count of changed rows, so 0 means no
            // notice had this id.
            return Db.Execute("UPDATE Notification SET isRead = @p1 WHERE notificationID = @p0", notificationID, isRead ? 1 : 0);
        }
    }
}
