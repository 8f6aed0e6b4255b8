/*
 * Profile row read by the Admin and Buyer queries. Those queries build fullName by trimming the
 * first and last names joined with a space, and fill TotalRecords with a window count of all
 * matching rows. addressList starts empty; Buyer.GetUserByID replaces it with the undeleted
 * addresses, newest first. Of these queries, only Admin.GetUserByID selects password.
 */
using System;
using System.Collections.Generic;

namespace Entity
{
    public class Profile
    {
        public int profileID { get; set; }
        public string fullName { get; set; }
        public int TotalRecords { get; set; }
        public List<UserAddress> addressList { get; set; } = new List<UserAddress>();
        public DateTime? DOB { get; set; }
        public long DOBTicks { get; set; }
        public string password { get; set; }
        public string username { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string email { get; set; }
        public string phoneNumber { get; set; }
        public string profilePhoto { get; set; }
        public string description { get; set; }
        public int? titleID { get; set; }
        public int? genderID { get; set; }
        public int? maritalStatusID { get; set; }
        public int? countryID { get; set; }
        public int? cityID { get; set; }
        public bool? isSeller { get; set; }
        public bool isActive { get; set; }
    }
}
