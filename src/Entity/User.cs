/*
 * Input record for Admin.AddEditAdmin, Admin.UpdateUserProfile and Buyer.AddEditBuyer. A profileID
 * of 0 means insert; on edit, a null field keeps the stored column because every update wraps the
 * value in COALESCE. modifiedBy is written as the editor's ID.
 */
using System;
using System.Collections.Generic;

namespace Entity
{
    public class User
    {
        public int profileID { get; set; }
        public string username { get; set; }
        /// <summary>
        /// Only AddEditAdmin's edit writes the password, and a null keeps the stored one;
        /// AddEditBuyer's edit and UpdateUserProfile never write it.
        /// </summary>
        public string password { get; set; }
        public string profilePhoto { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string email { get; set; }
        public string phoneNumber { get; set; }
        public int? countryID { get; set; }
        public int? titleID { get; set; }
        public bool? isSeller { get; set; }
        public bool isGoogle { get; set; }
        public bool isFacebook { get; set; }
        public string token { get; set; }
        public bool isActive { get; set; }
        public bool isDeleted { get; set; }
        public int modifiedBy { get; set; }
        public DateTime? lastLogin { get; set; }
        public int? genderID { get; set; }
        public int? maritalStatusID { get; set; }
        public int? cityID { get; set; }
        public int? addressTypeID { get; set; }
        public string address { get; set; }
    }
}
