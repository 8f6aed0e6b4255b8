/*
 * Delivery address and comment to attach to one order ID.
 */
namespace Entity
{
    public class OrderDeliveryAddress
    {
        public int orderID { get; set; }
        public string address { get; set; }
        public string comment { get; set; }
    }
}
