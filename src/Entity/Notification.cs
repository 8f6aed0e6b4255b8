/*
 * Notice sent from a sender ID to a receiver ID: type and group IDs, title and text, a read flag,
 * and a non-nullable notice date with a ticks companion. It also carries the sender's name, a
 * display title, an isSeller flag, country and city IDs, an active flag, modifiedBy and
 * TotalRecords.
 */
using System;
using System.Collections.Generic;

namespace Entity
{
    public class Notification
    {
        public int notificationID { get; set; }
        public int notificationTypeID { get; set; }
        public int groupID { get; set; }
        public bool isRead { get; set; }
        public DateTime noticeDate { get; set; }
        public long noticeDateTicks { get; set; }
        public int senderID { get; set; }
        public int receiverID { get; set; }
        public string title { get; set; }
        public string notice { get; set; }
        public bool isSeller { get; set; }
        public int TotalRecords { get; set; }
        public int modifiedBy { get; set; }
        public bool isActive { get; set; }
        public int countryID { get; set; }
        public int cityID { get; set; }
        public string senderName { get; set; }
        public string displayTitle { get; set; }
    }
}
