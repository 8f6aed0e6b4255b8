/*
 * Lookup pair of a notification group ID and its name.
 */
namespace Entity
{
    public class NotificationGroup
    {
        public int groupID { get; set; }
        public string name { get; set; }
    }
}
