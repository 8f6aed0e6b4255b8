using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink.Facade
{
    public class NotificationFacade
    {
        public int? InsertNotification(Entity.Notification notification, string conn)
        {
            throw new NotImplementedException();
        }

        public List<Entity.Notification> Notifications(int profileID, string conn, int pageIndex, int pageSize)
        {
            throw new NotImplementedException();
        }

        public int NotificationsCount(int profileID, string conn)
        {
            throw new NotImplementedException();
        }

        public List<Entity.Notification> GetTopNotifications(int profileID, string conn)
        {
            throw new NotImplementedException();
        }

        public int UpdateNotificationsStatus(int notificationID, bool isRead, string conn)
        {
            throw new NotImplementedException();
        }
    }
}
