/*
 * Order header between a buyer profile and a seller profile; both IDs are nullable, like orderID.
 * It holds the pick-up date and time, order date, status by ID and name, rating, delivery address
 * and comment. Prices are kept as strings, unlike OrderItem's decimals, and orderItems stays null
 * until a list is assigned.
 */
using System;
using System.Collections.Generic;

namespace Entity
{
    public class Order
    {
        public int? orderID { get; set; }
        public string orderNumber { get; set; }
        public int TotalRecords { get; set; }
        public int? buyerProfileID { get; set; }
        public int? sellerProfileID { get; set; }
        public DateTime PickUpDate { get; set; }
        public string PickUpTime { get; set; }
        public string price { get; set; }
        public DateTime orderDate { get; set; }
        public int orderStatusID { get; set; }
        public string statusName { get; set; }
        public int rating { get; set; }
        public string deliveryAddress { get; set; }
        public string comment { get; set; }
        public string deliveryPrice { get; set; }
        public string displayTitle { get; set; }
        public string buyerName { get; set; }
        public string sellerName { get; set; }
        public int countryID { get; set; }
        public List<OrderItem> orderItems { get; set; }
    }
}
