/*
 * Address row of a profile with nullable type, city and country IDs; Buyer.GetUserByID lists these
 * newest first and skips deleted ones.
 */
using System;
using System.Collections.Generic;

namespace Entity
{
    public class UserAddress
    {
        public int addressID { get; set; }
        public int profileID { get; set; }
        public string address { get; set; }
        public int? addressTypeID { get; set; }
        public int? cityID { get; set; }
        public int? countryID { get; set; }
        public DateTime? dateCreated { get; set; }
    }
}
