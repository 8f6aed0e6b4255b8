/*
 * Lookup pair of a contact message type ID and its name.
 */
namespace Entity
{
    public class ContactUsType
    {
        public int typeID { get; set; }
        public string name { get; set; }
    }
}
