/*
 * Lookup pair of a notification type ID and its name.
 */
namespace Entity
{
    public class NotificationType
    {
        public int notificationTypeID { get; set; }
        public string name { get; set; }
    }
}
