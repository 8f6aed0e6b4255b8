/*
 * Serves the reference lists used by forms and filters. Each method runs one Db.List query and
 * wraps the finished list in Task.FromResult, so the query runs synchronously on the caller's
 * thread before the task is handed back. Most tables are read whole in id order. Countries,
 * categories and sub-categories keep only active rows and sort by name, and the seller and buyer
 * lists skip deleted profiles.
 */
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
            // Only isActive countries are returned. Cities below are not filtered by activity:
            // every city of every country comes back in one list, by name, each row carrying its
            // countryID.
            return Task.FromResult(Db.List<Entity.Country>("SELECT * FROM Country WHERE isActive = 1 ORDER BY name"));
        }

        public static Task<List<City>> GetCities()
        {
            return Task.FromResult(Db.List<City>("SELECT cityID, countryID, name FROM City ORDER BY name"));
        }

        public static Task<List<Title>> GetProfileTitles()
        {
            return Task.FromResult(Db.List<Title>("SELECT titleID, name FROM Title ORDER BY titleID"));
        }

        public static Task<List<Gender>> GetGenders()
        {
            return Task.FromResult(Db.List<Gender>("SELECT genderID, name FROM Gender ORDER BY genderID"));
        }

        public static Task<List<MaritalStatus>> GetMaritalStatus()
        {
            return Task.FromResult(Db.List<MaritalStatus>("SELECT maritalStatusID, name FROM MaritalStatus ORDER BY maritalStatusID"));
        }

        public static Task<List<AddressType>> GetAddressTypes()
        {
            return Task.FromResult(Db.List<AddressType>("SELECT addressTypeID, name FROM AddressType ORDER BY addressTypeID"));
        }

        public static Task<List<RegisterationStatus>> GetRegistrationStatus()
        {
            return Task.FromResult(Db.List<RegisterationStatus>("SELECT registrationStatusID, name FROM RegistrationStatus ORDER BY registrationStatusID"));
        }

        public static Task<List<UserRole>> GetUserRoles()
        {
            // Rows of the Role table are mapped onto UserRole objects.
            return Task.FromResult(Db.List<UserRole>("SELECT roleID, name FROM Role ORDER BY roleID"));
        }

        public static Task<List<UserFilters>> GetUserFilters()
        {
            return Task.FromResult(Db.List<UserFilters>("SELECT filterID, name FROM UserFilters ORDER BY filterID"));
        }

        public static Task<List<Entity.Category>> GetAllCategories()
        {
            // Same query as LookupFacade.ListCategories, so the two category lists agree.
            return Task.FromResult(Db.List<Entity.Category>("SELECT categoryID, name, description, isActive FROM Category WHERE isActive = 1 AND isDeleted = 0 ORDER BY name"));
        }

        public static Task<List<Entity.SubCategory>> GetAllSubCategories()
        {
            // Sub-categories of every category come in one list; each row carries its categoryID,
            // so a caller can group them by category.
            return Task.FromResult(Db.List<Entity.SubCategory>("SELECT subCategoryID, categoryID, name, description, isActive FROM SubCategory WHERE isActive = 1 AND isDeleted = 0 ORDER BY name"));
        }

        public static Task<List<Entity.Seller>> GetAllSellers()
        {
            // displayTitle falls back to the profile's username when the seller has none. Both the
            // seller and its profile must be undeleted, but inactive sellers are still listed.
            return Task.FromResult(Db.List<Entity.Seller>(
                "SELECT s.sellerID, s.profileID, COALESCE(s.displayTitle, p.username) AS displayTitle, s.FolderID, s.isActive, s.registrationStatusID FROM Seller s JOIN Profile p ON p.profileID = s.profileID " +
                "WHERE s.isDeleted = 0 AND p.isDeleted = 0 ORDER BY s.displayTitle"));
        }

        public static Task<List<MealType>> GetAllMealTypes()
        {
            return Task.FromResult(Db.List<MealType>("SELECT typeID, name FROM MealType ORDER BY typeID"));
        }

        public static Task<List<Rating>> GetAllRatings()
        {
            return Task.FromResult(Db.List<Rating>("SELECT ratingID, name FROM Rating ORDER BY ratingID"));
        }

        public static Task<List<OrderStatus>> GetAllOrderStatus()
        {
            // Same OrderStatusType query as LookupFacade.OrderStatuses, mapped here to OrderStatus
            // instead of Statuses.
            return Task.FromResult(Db.List<OrderStatus>("SELECT orderStatusID, statusName FROM OrderStatusType ORDER BY orderStatusID"));
        }

        public static Task<List<Profile>> GetAllBuyers()
        {
            // Keeps undeleted profiles that have a UserRole row with roleID 4. EXISTS lists each
            // profile once even if it holds that role twice. fullName treats missing names as ''
            // and trims the result, so firstName 'Ana' with no last name gives 'Ana'. A profile
            // with neither name gives '', which sorts first.
            return Task.FromResult(Db.List<Profile>(
                "SELECT p.profileID, p.username, p.email, p.firstName, p.lastName, TRIM(COALESCE(p.firstName, '') || ' ' || COALESCE(p.lastName, '')) AS fullName " +
                "FROM Profile p WHERE p.isDeleted = 0 AND EXISTS (SELECT 1 FROM UserRole r WHERE r.profileID = p.profileID AND r.roleID = 4) ORDER BY fullName"));
        }

        public static Task<List<ContactUsStatus>> GetAllContactUsStatus()
        {
            return Task.FromResult(Db.List<ContactUsStatus>("SELECT statusID, name FROM ContactUsStatus ORDER BY statusID"));
        }

        public static Task<List<ContactUsType>> GetAllContactUsType()
        {
            return Task.FromResult(Db.List<ContactUsType>("SELECT typeID, name FROM ContactUsType ORDER BY typeID"));
        }

        public static Task<List<DistanceUnit>> GetAllDistanceUnit()
        {
            return Task.FromResult(Db.List<DistanceUnit>("SELECT distanceUnitID, name FROM DistanceUnit ORDER BY distanceUnitID"));
        }

        public static Task<List<Currency>> GetAllCurrencies()
        {
            return Task.FromResult(Db.List<Currency>("SELECT currencyID, name, currSign FROM Currency ORDER BY currencyID"));
        }

        public static Task<List<NotificationGroup>> GetAllNoitificationGroups()
        {
            return Task.FromResult(Db.List<NotificationGroup>("SELECT groupID, name FROM NotificationGroup ORDER BY groupID"));
        }

        public static Task<List<NotificationType>> GetAllNotificationType()
        {
            return Task.FromResult(Db.List<NotificationType>("SELECT notificationTypeID, name FROM NotificationType ORDER BY notificationTypeID"));
        }
    }
}
