using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    public static class Seller
    {
        public static Task<List<Entity.Seller>> GetAllSellers(SellerSearchModel search)
        {
            throw new NotImplementedException();
        }

        public static Task<Entity.Seller> GetSellerByID(int id)
        {
            throw new NotImplementedException();
        }

        public static Task<string> AddEditSeller(Entity.Seller seller, string adminName)
        {
            throw new NotImplementedException();
        }

        public static Task<string> DeleteSeller(int profileID, int adminID)
        {
            throw new NotImplementedException();
        }

        public static Task<string> MarkSellerActive(int sellerID, bool isActive, int adminID)
        {
            throw new NotImplementedException();
        }

        public static Task<string> ChangeRegistrationStatus(int profileID, int adminID, int statusID, int sellerID)
        {
            throw new NotImplementedException();
        }

        public static Task<List<ProfileAddress>> GetSellerAddressHistory(int profileID)
        {
            throw new NotImplementedException();
        }

        public static Task<List<RegistrationHistory>> GetSellerRegistrationHistory(int profileID)
        {
            throw new NotImplementedException();
        }

        public static Task<List<Documents>> GetSellerDocuments(int profileID)
        {
            throw new NotImplementedException();
        }

        public static Task<List<SellerMeals>> GetFeaturedSellers(DateTime currentDate, int countryID)
        {
            throw new NotImplementedException();
        }

        public static Task<List<SellerMeals>> GetLatestSellers(int countryID)
        {
            throw new NotImplementedException();
        }

        public static Task<List<SellerMeals>> GetPopularSellers(int countryID)
        {
            throw new NotImplementedException();
        }

        public static Task<List<SellerMeals>> SellerSearchByAddress(string address, int countryID)
        {
            throw new NotImplementedException();
        }

        public static Task<List<SellerMeals>> SellerSearchByCategory(int categoryID, int countryID)
        {
            throw new NotImplementedException();
        }

        public static Task<List<SellerMeals>> BuyerDashboardSearch(int categoryID, string seller, string address, string meal, int countryID)
        {
            throw new NotImplementedException();
        }

        public static Task<SellerMeals> GetSellerDetails(int sellerID)
        {
            throw new NotImplementedException();
        }

        public static Task<string> UpdateLogo(int profileID, string fileName)
        {
            throw new NotImplementedException();
        }

        public static Task<Profile> GetSellerPersonalInfo(int sellerID)
        {
            throw new NotImplementedException();
        }

        public static Task<Entity.Seller> GetSellerWorkInfo(int sellerID)
        {
            throw new NotImplementedException();
        }

        public static Task<Entity.Seller> GetSellerAccInfo(int sellerID)
        {
            throw new NotImplementedException();
        }

        public static Task<List<Entity.Meal>> GetSellerDashboardMeals(int profileID)
        {
            throw new NotImplementedException();
        }

        public static Task<List<Entity.Deal>> GetSellerDashboardDeals(int profileID)
        {
            throw new NotImplementedException();
        }
    }
}
