/*
 * One order line: a meal or deal ID, both nullable, with title, quantity, price and a separately
 * stored totalPrice.
 */
namespace Entity
{
    public class OrderItem
    {
        public string title { get; set; }
        public int quantity { get; set; }
        public int orderItemID { get; set; }
        public int orderID { get; set; }
        public int? mealID { get; set; }
        public int? dealID { get; set; }
        public decimal price { get; set; }
        public decimal totalPrice { get; set; }
    }
}
