/*
 * Lookup pair of an address type's numeric ID and display name.
 */
namespace Entity
{
    public class AddressType
    {
        public int addressTypeID { get; set; }
        public string name { get; set; }
    }
}
