/*
 * A buyer's favourite seller, filled by Buyer.GetBuyerFavourite with the seller's display title,
 * or with the username when no Seller row matches.
 */
using System;
using System.Collections.Generic;

namespace Entity
{
    public class UserFavourites
    {
        public DateTime? dateCreated { get; set; }
        public long dateCreatedTicks { get; set; }
        public int TotalRecords { get; set; }
        public int userFavouriteID { get; set; }
        public int buyerID { get; set; }
        public int sellerID { get; set; }
        public string displayTitle { get; set; }
    }
}
