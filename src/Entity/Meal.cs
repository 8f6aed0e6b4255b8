/*
 * Meal listing of a profile, with price, title, description, delivery time, sub-category, image
 * fields, and flags for active, featured and speciality. galleryItemList and MealTypesList start
 * as empty lists, so entries can be appended without a null check. Categories and gallery stay
 * null until they are set. mealTypeID is a string, although MealItemTypes.typeID is an int.
 */
using System;
using System.Collections.Generic;

namespace Entity
{
    public class Meal
    {
        public int? mealID { get; set; }
        public int profileID { get; set; }
        public int modifiedBy { get; set; }
        public int TotalRecords { get; set; }
        public string category { get; set; }
        public List<Category> Categories { get; set; }
        public List<Gallery> galleryItemList { get; set; } = new List<Gallery>();
        public Gallery gallery { get; set; }
        public string mealTypeID { get; set; }
        public List<MealItemTypes> MealTypesList { get; set; } = new List<MealItemTypes>();
        public bool isActive { get; set; }
        public bool isFeature { get; set; }
        public bool isSpeciality { get; set; }
        public string FolderID { get; set; }
        public decimal price { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public int deliveryTime { get; set; }
        public int subCategoryID { get; set; }
        public string displayTitle { get; set; }
        public string image { get; set; }
    }
}
