/*
 * Lookup pair of a contact message status ID and its name.
 */
namespace Entity
{
    public class ContactUsStatus
    {
        public int statusID { get; set; }
        public string name { get; set; }
    }
}
