/*
 * Serves the home controller's AJAX search and detail lookups for sellers, meals and deals, plus
 * two page actions. Each JSON action turns its string argument into an int with int.Parse, awaits
 * the matching ServiceLink call, and wraps the result as { value = ... } with the JSON length cap
 * lifted. Country filtering reads the session "countryID" value and falls back to 0. The two page
 * actions fill ViewBag from the session's Client object, a category list cached in session on
 * first use, and four appSettings values.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Mvc;
using Entity;
using ServiceLink;
using System.Threading.Tasks;
using ValbeDex.Helpers.Filters;
using System.Web.Configuration;
using ValbeDex.Helpers;

using System.Security.Claims;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;

namespace ValbeDex.Controllers
{   
    public partial class HomeController : BaseController
    {
        [HttpPost]
        public async Task<JsonResult> SearchByCategory(string catergoryID)
        {
            // int.Parse is outside the try, so a null or non-numeric id throws to the caller
            // instead of giving an empty result.
            int catID = int.Parse(catergoryID);

            List<SellerMeals> objIn = new List<SellerMeals>();
            int countryID = 0;
            // Unboxing to int only happens once the key is known to exist, so a missing session
            // value leaves countryID at 0.
            if (Session["countryID"] != null)
            {
                countryID = (int)Session["countryID"];
            }
            try
            {
                // Any service failure is swallowed here, so objIn stays the empty list and the
                // client receives { value: [] }.
                objIn = await ServiceLink.Seller.SellerSearchByCategory(catID , countryID);
            }
            catch (Exception)
            {
            }
            JsonResult jsonResult = Json(new { value = objIn }, JsonRequestBehavior.AllowGet);
            // Lifting MaxJsonLength to int.MaxValue keeps large result lists from hitting the
            // serializer's default length limit.
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        [HttpPost]
        public async Task<JsonResult> SearchByBuyer(string seller, string catergoryID, string address, string meal, string country)
        {
            int catID = int.Parse(catergoryID);
            List<SellerMeals> obj = new List<SellerMeals>();
            // The country comes from session through GetCountryID, not from the country argument.
            int countryID = GetCountryID(country);
            try
            {
                obj = await ServiceLink.Seller.BuyerDashboardSearch(catID, seller, address, meal, countryID);
            }
            catch (Exception ex)
            {
                // On failure the response is a JSON string built from the anonymous object's
                // ToString, such as "{ result = ERROR, value = <message> }", not a JSON object
                // with result and value fields.
                return Json(new { result = "ERROR", value = ex.Message }.ToString(), JsonRequestBehavior.AllowGet);
            }
            JsonResult jsonResult = Json(new { value = obj });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        [HttpPost]
        public async Task<JsonResult> GetSellerDetail(string id)
        {
            int SellerID = int.Parse(id);
            SellerMeals obj = new SellerMeals();
            try
            {
                obj = await ServiceLink.Seller.GetSellerDetails(SellerID);
            }
            catch (Exception ex)
            {
                return Json(new { result = "ERROR", value = ex.Message }.ToString(), JsonRequestBehavior.AllowGet);
            }
            JsonResult jsonResult = Json(new { value = obj });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        [HttpPost]
        public async Task<JsonResult> GetMealDetail(string id)
        {
            int mealID = int.Parse(id);
            Entity.Meal obj = new Entity.Meal();
            try
            {
                // If the lookup throws, the response carries a freshly constructed Meal instead of
                // an error.
                obj = await ServiceLink.Meal.GetMealByID(mealID);
            }
            catch (Exception)
            {
            }
            JsonResult jsonResult = Json(new { value = obj });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }
        [HttpPost]
        public async Task<JsonResult> GetDealDetail(string id)
        {
            int dealID = int.Parse(id);
            Entity.Deal obj = new Entity.Deal();
            try
            {
                // As in GetMealDetail, a failed lookup returns a default-constructed Deal.
                obj = await ServiceLink.Deal.GetDealByID(dealID);
            }
            catch (Exception)
            {
            }
            JsonResult jsonResult = Json(new { value = obj });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }
        /// <summary>
        /// Returns the session country as an int, or 0 when the value is missing or not a boxed
        /// int, because both cases throw inside the try.
        /// </summary>
        public int GetCountryID(string name)
        {
            int countryID = 0;
            try
            {
                countryID = (int)Session["countryID"];
            }
            catch (Exception)
            {
            }
            return countryID;
        }

        public async Task<ActionResult> PrivacyPolicy()
        {
            int profileID = 0;
            string photo = string.Empty;
            string username = string.Empty;
            bool? isSeller = false;
            // The as cast gives null when no client is in session, so anonymous visitors keep
            // profileID 0, empty photo and username, and isSeller false.
            Client userSessionObject = Session["ClientInfo"] as Client;
            if (userSessionObject != null)
            {
                profileID = userSessionObject.profileID;
                photo = userSessionObject.profilePhoto;
                username = userSessionObject.username;
                isSeller = userSessionObject.isSeller;
            }
            List<Category> objListCategory = new List<Category>();
            // The category list is fetched once per session and then reused from
            // Session["ListCategoryInfo"], so later changes to categories are not seen until the
            // session is new.
            if (Session["ListCategoryInfo"] == null)
            {
                objListCategory = await Lookup.GetAllCategories();
                Session["ListCategoryInfo"] = objListCategory;
            }
            else
            {
                objListCategory = (List<Category>)Session["ListCategoryInfo"];
            }

            ViewBag.ListCategories = objListCategory;
            ViewBag.profileID = profileID;
            ViewBag.photo = photo;
            ViewBag.username = username;
            ViewBag.isSeller = isSeller;

            // AppSettings returns null for any missing key, so the view receives null for that
            // entry.
            ViewBag.fbAppID = System.Configuration.ConfigurationManager.AppSettings["FacebookAppID"];
            ViewBag.fbAppKey = System.Configuration.ConfigurationManager.AppSettings["FacebookAppSecret"];
            ViewBag.gglAppID = System.Configuration.ConfigurationManager.AppSettings["ClientID"];
            ViewBag.gglAppKey = System.Configuration.ConfigurationManager.AppSettings["ClientSecret"];

            return View();
        }
        /// <summary>
        /// Builds the same ViewBag as PrivacyPolicy, with the same session category caching, so a
        /// change to one should be matched in the other.
        /// </summary>
        public async Task<ActionResult> AboutUs()
        {
            int profileID = 0;
            string photo = string.Empty;
            string username = string.Empty;
            bool? isSeller = false;
            Client userSessionObject = Session["ClientInfo"] as Client;
            if (userSessionObject != null)
            {
                profileID = userSessionObject.profileID;
                photo = userSessionObject.profilePhoto;
                username = userSessionObject.username;
                isSeller = userSessionObject.isSeller;
            }
            List<Category> objListCategory = new List<Category>();
            if (Session["ListCategoryInfo"] == null)
            {
                // The first of either page action to run in a session stores the list that the
                // other then reuses.
                objListCategory = await Lookup.GetAllCategories();
                Session["ListCategoryInfo"] = objListCategory;
            }
            else
            {
                objListCategory = (List<Category>)Session["ListCategoryInfo"];
            }

            ViewBag.ListCategories = objListCategory;
            ViewBag.profileID = profileID;
            ViewBag.photo = photo;
            ViewBag.username = username;
            ViewBag.isSeller = isSeller;

            ViewBag.fbAppID = System.Configuration.ConfigurationManager.AppSettings["FacebookAppID"];
            ViewBag.fbAppKey = System.Configuration.ConfigurationManager.AppSettings["FacebookAppSecret"];
            ViewBag.gglAppID = System.Configuration.ConfigurationManager.AppSettings["ClientID"];
            ViewBag.gglAppKey = System.Configuration.ConfigurationManager.AppSettings["ClientSecret"];
            return View();
        }
    }
}
