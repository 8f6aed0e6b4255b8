/*
 * Seller record built around a nested Client profile, which starts as an empty Client so its
 * fields can be set at once. The optional UserAddress and User stay null until they are assigned.
 * Beside these, it repeats username, names, e-mail and phone as flat fields. It also holds display
 * title, logo, banner, description, delivery range and time, offerDelivery, bank fields, cnicFront
 * and cnicBack, categories, a nullable average rating and registration status by ID and name.
 */
using System;
using System.Collections.Generic;

namespace Entity
{
    public class Seller
    {
        public int profileID { get; set; }
        public int sellerID { get; set; }
        public int TotalRecords { get; set; }
        public int modifiedBy { get; set; }
        public Client profile { get; set; } = new Client();
        public UserAddress address { get; set; }
        public User User { get; set; }
        public string FolderID { get; set; }
        public bool isActive { get; set; }
        public string deliveryRange { get; set; }
        public bool offerDelivery { get; set; }
        public int registrationStatusID { get; set; }
        public bool? isSeller { get; set; }
        public string profilePhoto { get; set; }
        public string logo { get; set; }
        public string displayTitle { get; set; }
        public string description { get; set; }
        public decimal? avgRating { get; set; }
        public List<Category> categories { get; set; }
        public bool isEditProfile { get; set; }
        public string FoodCategory { get; set; }
        public string username { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string email { get; set; }
        public string phoneNumber { get; set; }
        public string banner { get; set; }
        public string cnicFront { get; set; }
        public string cnicBack { get; set; }
        public int deliveryTime { get; set; }
        public string bankName { get; set; }
        public string accountTitle { get; set; }
        public string accountNumber { get; set; }
        public string registrationStatus { get; set; }
        public DateTime? dateCreated { get; set; }
    }
}
