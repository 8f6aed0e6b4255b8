/*
 * Priced deal whose items reference meals, with title, description, delivery time, image, display
 * title and flags. dealItemList starts as an empty list, so items can be added at once, while
 * Categories stays null until it is assigned. dealID is nullable, and MealItemIds keeps the meal
 * IDs as one string.
 */
using System;
using System.Collections.Generic;

namespace Entity
{
    public class Deal
    {
        public int? dealID { get; set; }
        public int profileID { get; set; }
        public int modifiedBy { get; set; }
        public int TotalRecords { get; set; }
        public List<DealItem> dealItemList { get; set; } = new List<DealItem>();
        public decimal CalculatedByMeal { get; set; }
        public string MealItemIds { get; set; }
        public List<Category> Categories { get; set; }
        public string category { get; set; }
        public bool isDealOftheDay { get; set; }
        public bool isActive { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public decimal price { get; set; }
        public int deliveryTime { get; set; }
        public string displayTitle { get; set; }
        public string image { get; set; }
    }
}
