/*
 * Order status row with nullable order and status-type IDs and a status name.
 */
namespace Entity
{
    public class OrderStatus
    {
        public int orderStatusID { get; set; }
        public int? orderID { get; set; }
        public int? orderStatusTypeID { get; set; }
        public string statusName { get; set; }
    }
}
