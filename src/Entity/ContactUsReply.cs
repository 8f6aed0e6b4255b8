/*
 * Reply request in which ContactUsIDs, Emails and ProfileID are each one string, with one status,
 * the reply text and the editor's ID.
 */
namespace Entity
{
    public class ContactUsReply
    {
        public string ContactUsIDs { get; set; }
        public string Emails { get; set; }
        public int StatusID { get; set; }
        public string ProfileID { get; set; }
        public string reply { get; set; }
        public int modifiedBy { get; set; }
    }
}
