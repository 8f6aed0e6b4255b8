/*
 * Groups a seller's display title, description, logo, folder and nullable average rating with that
 * seller's meals list, which stays null until it is assigned.
 */
using System;
using System.Collections.Generic;

namespace Entity
{
    public class SellerMeals
    {
        public int profileID { get; set; }
        public int sellerID { get; set; }
        public string displayTitle { get; set; }
        public string description { get; set; }
        public string logo { get; set; }
        public string FolderID { get; set; }
        public decimal? avgRating { get; set; }
        public List<Meal> meals { get; set; }
    }
}
