/*
 * Pairs an order status ID with its display name.
 */
namespace Entity
{
    public class Statuses
    {
        public string statusName { get; set; }
        public int orderStatusID { get; set; }
    }
}
