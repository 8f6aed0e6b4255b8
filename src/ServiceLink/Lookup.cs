using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    public static class Lookup
    {
        public static Task<List<Entity.Country>> GetCountries()
        {
            throw new NotImplementedException();
        }

        public static Task<List<City>> GetCities()
        {
            throw new NotImplementedException();
        }

        public static Task<List<Title>> GetProfileTitles()
        {
            throw new NotImplementedException();
        }

        public static Task<List<Gender>> GetGenders()
        {
            throw new NotImplementedException();
        }

        public static Task<List<MaritalStatus>> GetMaritalStatus()
        {
            throw new NotImplementedException();
        }

        public static Task<List<AddressType>> GetAddressTypes()
        {
            throw new NotImplementedException();
        }

        public static Task<List<RegisterationStatus>> GetRegistrationStatus()
        {
            throw new NotImplementedException();
        }

        public static Task<List<UserRole>> GetUserRoles()
        {
            throw new NotImplementedException();
        }

        public static Task<List<UserFilters>> GetUserFilters()
        {
            throw new NotImplementedException();
        }

        public static Task<List<Entity.Category>> GetAllCategories()
        {
            throw new NotImplementedException();
        }

        public static Task<List<Entity.SubCategory>> GetAllSubCategories()
        {
            throw new NotImplementedException();
        }

        public static Task<List<Entity.Seller>> GetAllSellers()
        {
            throw new NotImplementedException();
        }

        public static Task<List<MealType>> GetAllMealTypes()
        {
            throw new NotImplementedException();
        }

        public static Task<List<Rating>> GetAllRatings()
        {
            throw new NotImplementedException();
        }

        public static Task<List<OrderStatus>> GetAllOrderStatus()
        {
            throw new NotImplementedException();
        }

        public static Task<List<Profile>> GetAllBuyers()
        {
            throw new NotImplementedException();
        }

        public static Task<List<ContactUsStatus>> GetAllContactUsStatus()
        {
            throw new NotImplementedException();
        }

        public static Task<List<ContactUsType>> GetAllContactUsType()
        {
            throw new NotImplementedException();
        }

        public static Task<List<DistanceUnit>> GetAllDistanceUnit()
        {
            throw new NotImplementedException();
        }

        public static Task<List<Currency>> GetAllCurrencies()
        {
            throw new NotImplementedException();
        }

        public static Task<List<NotificationGroup>> GetAllNoitificationGroups()
        {
            throw new NotImplementedException();
        }

        public static Task<List<NotificationType>> GetAllNotificationType()
        {
            throw new NotImplementedException();
        }
    }
}
