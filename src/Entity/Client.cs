/*
 * Flat profile record that Buyer.GetUserObjectByID fills from every Profile column, plus the
 * address text and address type of the newest undeleted UserAddress row. The lookup IDs and
 * isSeller are nullable, so a missing value stays null. address and addressTypeID are null when
 * the profile has no address.
 */
using System;
using System.Collections.Generic;

namespace Entity
{
    public class Client
    {
        public int profileID { get; set; }
        public string username { get; set; }
        public string profilePhoto { get; set; }
        public string password { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string email { get; set; }
        public string phoneNumber { get; set; }
        public int? countryID { get; set; }
        public bool? isSeller { get; set; }
        public bool isActive { get; set; }
        public string description { get; set; }
        public DateTime? DOB { get; set; }
        /// <summary>
        /// Held as a double here, while Profile keeps its DOBTicks as a long.
        /// </summary>
        public double DOBTicks { get; set; }
        public int? titleID { get; set; }
        public int? genderID { get; set; }
        public int? maritalStatusID { get; set; }
        public int? cityID { get; set; }
        public int? addressTypeID { get; set; }
        public string address { get; set; }
    }
}
