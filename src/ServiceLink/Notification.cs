/*
 * Stores, lists and changes notices for administrators, sellers and buyers. Every read shares
 * Select and From. Received narrows them to what one profile may see: notices sent to it, plus
 * active group notices for everyone or for its group. Those group notices must have a country and
 * city that are 0, NULL or equal to the profile's. Page adds text search, sorting and paging after
 * the caller's arguments. Administrator edits are logged to the timeline when a row changed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    /// <summary>Notices. A notice with a receiverID is sent to that profile; one with none (NULL) is an administrator's notice,
    /// shown (while active) to its group (1 everyone, 2 sellers, 3 buyers) in its country and city (0 = all).</summary>
    public static class Notification
    {
        /// <summary>
        /// senderName joins the first and last names and trims them. A sender with only a first
        /// name gives that name without a trailing space, and a notice with no sender gives ''.
        /// </summary>
        internal const string Select = "SELECT noti.*, TRIM(IFNULL(p.firstName, '') || ' ' || IFNULL(p.lastName, '')) AS senderName, noti.title AS displayTitle";

        /// <summary>
        /// The LEFT JOIN keeps notices that have no sender.
        /// </summary>
        internal const string From = " FROM Notification noti LEFT JOIN Profile p ON p.profileID = noti.senderID";

        /// <summary>The notices profile @p0 receives, @p1 being its group (2 seller, 3 buyer).</summary>
        internal const string Received = @" LEFT JOIN Profile r ON r.profileID = @p0 WHERE noti.isDeleted = 0 AND noti.isActive = 1
  AND (noti.receiverID = @p0 OR (noti.receiverID IS NULL AND IFNULL(noti.groupID, 1) IN (1, @p1)
    AND IFNULL(noti.countryID, 0) IN (0, IFNULL(r.countryID, 0)) AND IFNULL(noti.cityID, 0) IN (0, IFNULL(r.cityID, 0))))";

        /// <summary>
        /// These are the grid sort names allowed in ORDER BY, matched without regard to case. Any
        /// other name makes Page fall back to noticeDate.
        /// </summary>
        static readonly Dictionary<string, string> SortColumns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "title", "noti.title" }, { "noti.title", "noti.title" }, { "displayTitle", "noti.title" }, { "noticeDate", "noti.noticeDate" }
        };

        static List<Entity.Notification> Page(string where, NoticeSearchModel search, params object[] args)
        {
            string sort;
            if (!SortColumns.TryGetValue((search.SortColumn ?? "").Trim(), out sort))
                sort = "noti.noticeDate";
            int i = args.Length;
            // The caller's arguments keep @p0 onward, and the search pattern, limit and offset
            // take the next three numbers. GetAllNotification passes five arguments, so these
            // become @p5, @p6 and @p7. A PageSize of 0 or less gives LIMIT -1, which SQLite treats
            // as no limit. Page 2 with size 10 gives an offset of 10. The trimmed text is wrapped
            // in %, so an empty search matches every notice.
            var all = new List<object>(args) { "%" + (search.SearchedFilterText ?? "").Trim() + "%", search.PageSize > 0 ? search.PageSize : -1, search.PageSize > 0 ? (search.PageNumber - 1) * search.PageSize : 0 };
            // The date and id tie-breakers keep the order stable when sort values are equal.
            string sql = Select + ", COUNT(*) OVER () AS TotalRecords" + From + where + " AND (IFNULL(noti.title, '') LIKE @p" + i + " OR IFNULL(noti.notice, '') LIKE @p" + i +
                ") ORDER BY " + sort + (search.SortDirection == SortingDirection.Descending ? " DESC" : " ASC") + ", noti.noticeDate DESC, noti.notificationID DESC LIMIT @p" + (i + 1) + " OFFSET @p" + (i + 2);
            return Db.List<Entity.Notification>(sql, all.ToArray());
        }

        internal static List<Entity.Notification> Top(int profileID, int groupID)
        {
            // Returns the five newest notices the profile receives, with no paging or search.
            return Db.List<Entity.Notification>(Select + From + Received + " ORDER BY noti.noticeDate DESC, noti.notificationID DESC LIMIT 5", profileID, groupID);
        }

        /// <summary>Inserts a notice (active; noticeDate now when not given; toGroup: an administrator's notice, no receiver) and writes the new id back.</summary>
        internal static int Insert(Entity.Notification notification, bool toGroup = false)
        {
            // senderID and modifiedBy of 0 are stored as NULL, and isRead and isSeller are stored
            // as 1 or 0.
            notification.notificationID = Db.Insert(@"INSERT INTO Notification (title, notice, senderID, receiverID, notificationTypeID, groupID, countryID, cityID, noticeDate, isRead, isSeller, modifiedBy)
  VALUES (@p0, @p1, NULLIF(@p2, 0), @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, NULLIF(@p11, 0))",
                notification.title, notification.notice, notification.senderID, toGroup ? (object)null : notification.receiverID, notification.notificationTypeID, notification.groupID,
                notification.countryID, notification.cityID, Order.Date(notification.noticeDate == DateTime.MinValue ? DateTime.Now : notification.noticeDate),
                notification.isRead ? 1 : 0, notification.isSeller ? 1 : 0, notification.modifiedBy);
            return notification.notificationID;
        }

        public static Task<List<Entity.Notification>> GetAllNotification(NoticeSearchModel search)
        {
            // A value of 0 for city, country, group or type and a null date mean no filter, and
            // the date comparison uses only the day. Only administrator notices are listed, and
            // inactive ones are included.
            return Task.FromResult(Page(@" WHERE noti.isDeleted = 0 AND noti.receiverID IS NULL AND (@p0 = 0 OR noti.cityID = @p0) AND (@p1 = 0 OR noti.countryID = @p1)
  AND (@p2 = 0 OR noti.groupID = @p2) AND (@p3 = 0 OR noti.notificationTypeID = @p3) AND (@p4 IS NULL OR date(noti.noticeDate) = date(@p4))", search,
                search.cityID, search.countryID, search.groupID, search.typeID, search.noticeDate.HasValue ? Order.Date(search.noticeDate.Value) : null));
        }

        public static Task<Entity.Notification> GetAdminNotifications(int notificationID)
        {
            // Also returns inactive notices, but deleted ones are excluded.
            return Task.FromResult(Db.One<Entity.Notification>(Select + From + " WHERE noti.notificationID = @p0 AND noti.isDeleted = 0", notificationID));
        }

        public static Task<string> AddEditNotification(Entity.Notification notification)
        {
            // An id of 0 adds a new administrator notice and returns "1" after the insert.
            if (notification.notificationID == 0)
            {
                Insert(notification, true);
                Timeline.Log(notification.modifiedBy, "Notice added", notification.title);
                return Task.FromResult("1");
            }
            // A default noticeDate is passed as NULL, so the stored date stays. Deleted notices
            // are not changed, and the method then returns "0".
            int changed = Db.Execute(@"UPDATE Notification SET title = @p1, notice = @p2, notificationTypeID = @p3, groupID = @p4, countryID = @p5, cityID = @p6,
  noticeDate = IFNULL(@p7, noticeDate), modifiedBy = @p8 WHERE notificationID = @p0 AND isDeleted = 0",
                notification.notificationID, notification.title, notification.notice, notification.notificationTypeID, notification.groupID, notification.countryID,
                notification.cityID, notification.noticeDate == DateTime.MinValue ? null : Order.Date(notification.noticeDate), notification.modifiedBy);
            if (changed > 0) Timeline.Log(notification.modifiedBy, "Notice edited", notification.title);
            return Task.FromResult(changed > 0 ? "1" : "0");
        }

        public static Task<string> DeleteAdminNotice(Entity.Notification notification)
        {
            // Soft delete. A notice that is already deleted gives "0" and no log entry.
            int changed = Db.Execute("UPDATE Notification SET isDeleted = 1, modifiedBy = @p1 WHERE notificationID = @p0 AND isDeleted = 0", notification.notificationID, notification.modifiedBy);
            if (changed > 0) Timeline.Log(notification.modifiedBy, "Notice deleted", "Notice " + notification.notificationID);
            return Task.FromResult(changed > 0 ? "1" : "0");
        }

        public static Task<string> MarkNoitceActive(Entity.Notification notification)
        {
            int changed = Db.Execute("UPDATE Notification SET isActive = @p1, modifiedBy = @p2 WHERE notificationID = @p0 AND isDeleted = 0",
                notification.notificationID, notification.isActive ? 1 : 0, notification.modifiedBy);
            if (changed > 0) Timeline.Log(notification.modifiedBy, notification.isActive ? "Notice activated" : "Notice deactivated", "Notice " + notification.notificationID);
            return Task.FromResult(changed > 0 ? "1" : "0");
        }

        public static Task<List<Entity.Notification>> GetAllSellerNotifications(NoticeSearchModel search, int profileID)
        {
            // Group 2 is the seller group in Received.
            return Task.FromResult(Page(Received, search, profileID, 2));
        }

        public static Task<List<Entity.Notification>> GetAllBuyerNotifications(NoticeSearchModel search, int profileID)
        {
            // Group 3 is the buyer group in Received.
            return Task.FromResult(Page(Received, search, profileID, 3));
        }

        public static Task<List<Entity.Notification>> GetSellerTopNotice(int sellerProfileID)
        {
            return Task.FromResult(Top(sellerProfileID, 2));
        }

        public static Task<List<Entity.Notification>> GetBuyerTopNotice(int buyerProfileID)
        {
            return Task.FromResult(Top(buyerProfileID, 3));
        }

        /// <summary>A person-to-person order notice (type 2 "Notification", group 1 "Dashboard", as the facade's order notices).</summary>
        public static Task<string> AddOrderNotification(string title, string notice, int senderID, int receiverID, DateTime noticeDate, bool isSeller)
        {
            // Setting receiverID makes the notice visible only to that profile through Received,
            // whatever its group.
            int id = Insert(new Entity.Notification { title = title, notice = notice, senderID = senderID, receiverID = receiverID, noticeDate = noticeDate,
                isSeller = isSeller, notificationTypeID = 2, groupID = 1 });
            return Task.FromResult(id > 0 ? "1" : "0");
        }

        public static Task<string> MarkNoitceRead(int notificationID, bool isSeller)
        {
            // Marks the notice read by its id alone, whatever its receiver or deleted state.
            int changed = Db.Execute("UPDATE Notification SET isRead = 1 WHERE notificationID = @p0", notificationID);
            return Task.FromResult(changed > 0 ? "1" : "0");
        }
    }
}
