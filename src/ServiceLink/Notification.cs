using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    public static class Notification
    {
        public static Task<List<Entity.Notification>> GetAllNotification(NoticeSearchModel search)
        {
            throw new NotImplementedException();
        }

        public static Task<Entity.Notification> GetAdminNotifications(int notificationID)
        {
            throw new NotImplementedException();
        }

        public static Task<string> AddEditNotification(Entity.Notification notification)
        {
            throw new NotImplementedException();
        }

        public static Task<string> DeleteAdminNotice(Entity.Notification notification)
        {
            throw new NotImplementedException();
        }

        public static Task<string> MarkNoitceActive(Entity.Notification notification)
        {
            throw new NotImplementedException();
        }

        public static Task<List<Entity.Notification>> GetAllSellerNotifications(NoticeSearchModel search, int profileID)
        {
            throw new NotImplementedException();
        }

        public static Task<List<Entity.Notification>> GetAllBuyerNotifications(NoticeSearchModel search, int profileID)
        {
            throw new NotImplementedException();
        }

        public static Task<List<Entity.Notification>> GetSellerTopNotice(int sellerProfileID)
        {
            throw new NotImplementedException();
        }

        public static Task<List<Entity.Notification>> GetBuyerTopNotice(int buyerProfileID)
        {
            throw new NotImplementedException();
        }

        public static Task<string> AddOrderNotification(string title, string notice, int senderID, int receiverID, DateTime noticeDate, bool isSeller)
        {
            throw new NotImplementedException();
        }

        public static Task<string> MarkNoitceRead(int notificationID, bool isSeller)
        {
            throw new NotImplementedException();
        }
    }
}
