/*
 * Grid search for orders, narrowed by buyer, seller, rating, order status and an optional order
 * date.
 */
using System;
using System.Collections.Generic;

namespace Entity
{
    public class OrderSearchModel : SearchModel
    {
        public int buyerID { get; set; }
        public int sellerID { get; set; }
        public int ratingID { get; set; }
        public int OrderStatusID { get; set; }
        public DateTime? OrderDate { get; set; }
    }
}
