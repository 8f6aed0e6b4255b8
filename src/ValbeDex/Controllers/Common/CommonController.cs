/*
 * Serves lookup lists (address types, cities, countries, genders, roles, categories, sellers,
 * buyers, currencies, notification settings and more) as JSON for client-side dropdowns. Almost
 * every action follows one pattern: fetch the list from the ServiceLink Lookup class, store it in
 * the user's Session under a fixed key, and return it wrapped as { Result = list } with the JSON
 * length limit raised. If the lookup throws, the empty list created at the start is returned and
 * the session entry is left as it was. GetCountryCities reads the city list that GetCities cached
 * in the session and filters it by country.
 */
using Entity;
using ServiceLink;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace ValbeDex.Controllers.Common
{
    /// <summary>
    /// No state is kept in the controller itself; the only data shared between requests is the
    /// per-user Session entries written below.
    /// </summary>
    public class CommonController : Controller
    {
        /// <summary>
        /// Load Lookup for Seller Registration
        /// </summary>
        /// <returns></returns>
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Get Address Types
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public async Task<JsonResult> GetAddressTypes()
        {
            // Starting with an empty list means a failed lookup still returns { Result: [] }
            // instead of null.
            List<AddressType> obj = new List<AddressType>();
            try
            {
                obj = await Lookup.GetAddressTypes();
                // Each fetch overwrites this session entry, so the cached list is only as fresh as
                // the last call of this action.
                Session["ListAddressTypes"] = obj;
            }
            catch (Exception ex)
            {

            }
            // These GET actions need JsonRequestBehavior.AllowGet; MVC refuses to return JSON to a
            // GET request without it.
            JsonResult jsonResult = Json(new { Result = obj }, JsonRequestBehavior.AllowGet);
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Get Cities
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public async Task<JsonResult> GetCities()
        {
            List<City> obj = new List<City>();
            try
            {
                obj = await Lookup.GetCities();
                // GetCountryCities reuses this cached list and only fetches cities itself when
                // this entry is missing.
                Session["ListCities"] = obj;
            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { Result = obj }, JsonRequestBehavior.AllowGet);
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Get Country List
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<JsonResult> GetCountries()
        {
            // Unlike the GET lookups above, this action accepts POST only and returns its JSON
            // without AllowGet.
            List<Country> obj = new List<Country>();
            try
            {
                obj = await Lookup.GetCountries();
                Session["ListCountries"] = obj;
            }
            catch (Exception ex)
            {

            }
            // POST actions need no AllowGet because MVC only blocks JSON returned to GET requests.
            JsonResult jsonResult = Json(new { Result = obj });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Get Genders
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public async Task<JsonResult> GetGenders()
        {
            List<Gender> obj = new List<Gender>();
            try
            {
                obj = await Lookup.GetGenders();
                // Stored under "ListGenders"; code that reads the session must use the same key.
                Session["ListGenders"] = obj;
            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { Result = obj }, JsonRequestBehavior.AllowGet);
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Get Marital Statuses
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public async Task<JsonResult> GetMaritalStatus()
        {
            List<MaritalStatus> obj = new List<MaritalStatus>();
            try
            {
                obj = await Lookup.GetMaritalStatus();
                // Stored under "ListMaritalStatus", the singular form, unlike most of the plural
                // keys.
                Session["ListMaritalStatus"] = obj;
            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { Result = obj }, JsonRequestBehavior.AllowGet);
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Get Profile Titles
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public async Task<JsonResult> GetProfileTitles()
        {
            List<Title> obj = new List<Title>();
            try
            {
                obj = await Lookup.GetProfileTitles();
                // Profile titles are stored under "ListTitle", not a key named after the action.
                Session["ListTitle"] = obj;
            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { Result = obj }, JsonRequestBehavior.AllowGet);
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Get Registration Status
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public async Task<JsonResult> GetRegistrationStatus()
        {
            List<RegisterationStatus> obj = new List<RegisterationStatus>();
            try
            {
                obj = await Lookup.GetRegistrationStatus();
                // The session key keeps the "Registeration" spelling of the entity type, so
                // readers must use it exactly.
                Session["ListRegisterationStatus"] = obj;
            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { Result = obj }, JsonRequestBehavior.AllowGet);
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Get User Roles
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public async Task<JsonResult> GetUserRoles()
        {
            List<UserRole> obj = new List<UserRole>();
            try
            {
                obj = await Lookup.GetUserRoles();
                // User roles are stored under "ListUserRole".
                Session["ListUserRole"] = obj;
            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { Result = obj }, JsonRequestBehavior.AllowGet);
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Get User Filter
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<JsonResult> GetUserFilter()
        {
            // This is the first lookup in the file that accepts POST only.
            List<UserFilters> obj = new List<UserFilters>();
            try
            {
                obj = await Lookup.GetUserFilters();
                // Stored under "ListUserFilterInfo", with an "Info" suffix that the GET lookups'
                // keys do not have.
                Session["ListUserFilterInfo"] = obj;
            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { Result = obj });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Get Category
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<JsonResult> GetCategories()
        {
            List<Category> obj = new List<Category>();
            try
            {
                // The service call is GetAllCategories, but the session key is "ListCategoryInfo".
                obj = await Lookup.GetAllCategories();
                Session["ListCategoryInfo"] = obj;
            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { Result = obj });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Get Sub Category
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<JsonResult> GetSubCategories()
        {
            List<SubCategory> obj = new List<SubCategory>();
            try
            {
                // Sub-categories come back as one unfiltered list; any filtering by category is
                // left to the client.
                obj = await Lookup.GetAllSubCategories();
                Session["ListSubCategoryInfo"] = obj;
            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { Result = obj });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Get All Sellers
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<JsonResult> GetSellers()
        {
            List<Seller> obj = new List<Seller>();
            try
            {
                obj = await Lookup.GetAllSellers();
                // The full seller list is kept in every user's session, so memory use grows with
                // both the number of sellers and the number of sessions.
                Session["ListSellerInfo"] = obj;
            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { Result = obj });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Get Meal Types
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<JsonResult> GetMealType()
        {
            List<MealType> obj = new List<MealType>();
            try
            {
                obj = await Lookup.GetAllMealTypes();
                // Stored under "ListMealType".
                Session["ListMealType"] = obj;
            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { Result = obj });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Get All Ratings
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<JsonResult> GetRatings()
        {
            List<Rating> obj = new List<Rating>();
            try
            {
                obj = await Lookup.GetAllRatings();
                // Stored under "ListRatings".
                Session["ListRatings"] = obj;
            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { Result = obj });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Get all Order Status
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<JsonResult> GetOrderStatus()
        {
            List<OrderStatus> obj = new List<OrderStatus>();
            try
            {
                obj = await Lookup.GetAllOrderStatus();
                // Order statuses are stored under "ListOrderStatus".
                Session["ListOrderStatus"] = obj;
            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { Result = obj });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Get All Buyers
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<JsonResult> GetBuyers()
        {
            // Buyers come back as Profile objects, not a type of their own.
            List<Profile> obj = new List<Profile>();
            try
            {
                obj = await Lookup.GetAllBuyers();
                // Stored under "ListBuyerInfo", alongside "ListSellerInfo" from GetSellers.
                Session["ListBuyerInfo"] = obj;
            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { Result = obj });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }
        /// <summary>
        /// Get All Contact Us Status
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<JsonResult> GetContactUsStatus()
        {
            List<ContactUsStatus> obj = new List<ContactUsStatus>();
            try
            {
                // Contact-us statuses are stored under "ListContactUsStatus".
                obj = await Lookup.GetAllContactUsStatus();
                Session["ListContactUsStatus"] = obj;
            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { Result = obj });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Get All Contact Us Type
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<JsonResult> GetContactUsType()
        {
            List<ContactUsType> obj = new List<ContactUsType>();
            try
            {
                // Contact-us types are stored under "ListContactUsType".
                obj = await Lookup.GetAllContactUsType();
                Session["ListContactUsType"] = obj;
            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { Result = obj });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Get All Distance Unit
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<JsonResult> GetAllDistanceUnit()
        {
            List<DistanceUnit> obj = new List<DistanceUnit>();
            try
            {
                // Distance units are stored under "ListDistanceUnit".
                obj = await Lookup.GetAllDistanceUnit();
                Session["ListDistanceUnit"] = obj;
            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { Result = obj });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Get All Currencies
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<JsonResult> GetAllCurrencies()
        {
            List<Currency> obj = new List<Currency>();
            try
            {
                // Currencies are stored under "ListCurrencies".
                obj = await Lookup.GetAllCurrencies();
                Session["ListCurrencies"] = obj;
            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { Result = obj });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Get All Notification Group
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<JsonResult> GetAllNoitificationGroups()
        {
            List<NotificationGroup> obj = new List<NotificationGroup>();
            try
            {
                // The action, the service call and the session entry all use the "Noitification"
                // spelling, so callers must post to that exact action name.
                obj = await Lookup.GetAllNoitificationGroups();
                Session["ListNotificationGroup"] = obj;
            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { Result = obj });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Get All Notification Type
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<JsonResult> GetAllNotificationType()
        {
            List<NotificationType> obj = new List<NotificationType>();
            try
            {
                // Stored under "ListNotificationType", spelled correctly, unlike the group lookup
                // above.
                obj = await Lookup.GetAllNotificationType();
                Session["ListNotificationType"] = obj;
            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { Result = obj });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Get All Country Cities
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public async Task<JsonResult> GetCountryCities(string id)
        {
            // The id is a country ID sent as a string; only FilteredList is returned, and it stays
            // empty if anything below throws.
            List<City> obj = new List<City>();
            List<City> FilteredList = new List<City>();
            try
            {
                // With no cached list the cities are fetched here but not stored in the session,
                // so each call fetches them again until GetCities runs.
                if (Session["ListCities"] == null)
                {
                    obj = await Lookup.GetCities();
                    // The id is parsed inside the predicate, once for each city. A non-numeric id
                    // throws on the first city and the catch returns an empty list; with no cities
                    // it is never parsed at all.
                    FilteredList = obj.Where(s => s.countryID ==  Int32.Parse(id)).ToList();
                }
                else
                {
                    obj = (List<City>)Session["ListCities"];
                    // This reuses the list GetCities cached, so cities added after that call do
                    // not show up until GetCities runs again.
                    FilteredList = obj.Where(s => s.countryID == Int32.Parse(id)).ToList();
                }
                
            }
            catch (Exception ex)
            {

            }
            // Only cities whose countryID matches are sent, for example cities for a chosen
            // country in a dependent dropdown.
            JsonResult jsonResult = Json(new { Result = FilteredList });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }
    }
}
