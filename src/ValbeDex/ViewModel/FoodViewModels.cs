/*
 * Carries what the food and chef discovery views display: a country, a custom-search flag, popular
 * and full lists, counts and a Pager. The seller menu model carries a seller with its id and
 * folder id.
 */
using System;
using System.Collections.Generic;
using Entity;
using ValbeDex.Models;

namespace ValbeDex.ViewModel
{
    public class DiscoveredFoodViewModel
    {
        public int CountryID { get; set; }
        public bool CustomSearch { get; set; }
        public List<Meal> PopularFoods { get; set; }
        public List<Meal> AllFoods { get; set; }
        /// <summary>
        /// FoodsCount and DealsCount are set separately from the lists, so they need not equal the
        /// lists' lengths.
        /// </summary>
        public int FoodsCount { get; set; }
        public List<Deal> Deals { get; set; }
        public int DealsCount { get; set; }
        public Pager Pager { get; set; }
    }

    public class DiscoveredChefsViewModel
    {
        public int CountryID { get; set; }
        public bool CustomSearch { get; set; }
        public List<Seller> PopularSellers { get; set; }
        public List<Seller> AllSellers { get; set; }
        public int SellersCount { get; set; }
        public Pager Pager { get; set; }
    }

    public class SellerMenuViewModel
    {
        public int SellerID { get; set; }
        public string FolderID { get; set; }
        public Seller Seller { get; set; }
    }
}
