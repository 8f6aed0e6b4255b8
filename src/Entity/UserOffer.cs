/*
 * Assigns an offer to a profile, with a nullable expiry date and a separate isExpired flag.
 */
using System;
using System.Collections.Generic;

namespace Entity
{
    public class UserOffer
    {
        public int UserOfferID { get; set; }
        public bool isExpired { get; set; }
        public int OfferID { get; set; }
        public int profileID { get; set; }
        public DateTime? expiryDate { get; set; }
    }
}
