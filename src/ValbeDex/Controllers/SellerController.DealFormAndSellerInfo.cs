/*
 * Serves the seller area of the site: the deal add/edit page, the deal save endpoint, JSON
 * endpoints for seller profile and dashboard data, and the seller orders page. Each action starts
 * from the signed-in Client kept in Session["ClientInfo"] and takes the profile ID from it, never
 * from the request. SellerOrders stores FolderID and SellerID in session, and AddEditDeal1 later
 * reads FolderID back. Most service calls run inside try blocks whose catch does nothing, so a
 * failure still produces a view or JSON built from whatever was loaded before the error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;

using Entity;

using ValbeDex.Helpers;
using ValbeDex.Helpers.Filters;
using ModelBinders = ValbeDex.Helpers.ModelBinders;
using ServiceLink;
using Meal = Entity.Meal;
using System.Xml.Serialization;

namespace ValbeDex.Controllers{
    public partial class SellerController : BaseController{
        public async Task<ActionResult> AddEditDeal1(int? id)
        {

            // Without a signed-in client the page redirects home, so everything below can rely on
            // ClientInfo being set.
            Entity.Client ClientInfo = new Entity.Client();
            if (Session["ClientInfo"] != null)
            {

                ClientInfo = (Entity.Client)Session["ClientInfo"];
            }
            else
            {
                return RedirectToAction("Index", "Home");
            }


            int DealID = 0;
         
      
            int sellerID = 0;

          

            List<Meal> objMeal = new List<Meal>();
            List<Category> objCategory = new List<Category>();
            List<SubCategory> objSubCategory = new List<SubCategory>();
            List<MealType> objMealType = new List<MealType>();
            string FolderID = string.Empty;
            sellerID = ClientInfo.profileID;
            // This is null unless an earlier request, such as SellerOrders, has stored a folder ID
            // in session.
            FolderID = (string)Session["FolderID"];
            string profileID = sellerID.ToString();
            try
            {

                // The three lookup lists are fetched once per session and then reused from
                // session, so later visits skip the service calls until the session ends.
                if (Session["ListCategoryInfo"] == null)
                {
                    objCategory = await Lookup.GetAllCategories();
                    Session["ListCategoryInfo"] = objCategory;
                }
                else
                {
                    objCategory = (List<Category>)Session["ListCategoryInfo"];
                } 
                
                 if (Session["ListMealType"] == null)
                {
                    objMealType = await Lookup.GetAllMealTypes();
                    Session["ListMealType"] = objMealType;
                }
                else
                {
                    objMealType = (List<MealType>)Session["ListMealType"];
                }

                 if (Session["ListSubCategoryInfo"] == null)
                {
                    objSubCategory = await Lookup.GetAllSubCategories();
                    Session["ListSubCategoryInfo"] = objSubCategory;
                }
                else
                {
                    objSubCategory = (List<SubCategory>)Session["ListSubCategoryInfo"];
                }

                 // Both null and 0 leave DealID at 0, which the view gets as a new deal; an id of
                 // 12 makes DealID 12.
                 if (id != null && id != 0)
                {
                    DealID =  Convert.ToInt32(id);
                }

                 objMeal = await GetSellerMealItems(profileID);
                 // Unboxing throws if regID is missing from session; the exception lands in the
                 // empty catch, and the view is still returned with the meals loaded above.
                 ViewBag.regID = (int)Session["regID"];
                 ViewBag.ListSubCategories = objSubCategory;
                 ViewBag.ListCategories = objCategory;
                 ViewBag.ListMealType = objMealType;
                 ViewData["sellerMealItems"] = objMeal;
                 ViewData["dealID"] = DealID;
                 ViewData["folderID"] = FolderID;
                 ViewData["sellerID"] = sellerID; 
                 ViewBag.name = ClientInfo.username;
                 ViewBag.photo = ClientInfo.profilePhoto;
                 ViewBag.ClientInfo = ClientInfo;
                 ViewBag.profileID = ClientInfo.profileID;        
                 ViewBag.username = ClientInfo.username;
                
            }
            catch (Exception ex)
            {

            }
            // The seller's meal list is the model, while the lookups and identity values travel in
            // ViewBag and ViewData.
            return View(objMeal);
        }


        /// <summary>
        /// Input validation is turned off, so deal fields may contain HTML or markup without
        /// ASP.NET rejecting the post.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public async Task<string> CreateDeal(Entity.Deal obj)
        {
            string result = string.Empty;
            string adminName = string.Empty;
            string mealImage = string.Empty;
            
            Client ClientInfo = (Client)Session["ClientInfo"];
            // An empty string is returned when there is no session, or when an existing deal
            // (dealID above 0) belongs to another profile; a null or 0 dealID skips the ownership
            // check and is treated as a new deal.
            if (ClientInfo == null || (obj.dealID > 0 && (await ServiceLink.Deal.GetDealByID(obj.dealID.Value)).profileID != ClientInfo.profileID))
            {
                return result;
            }
            // Owner and modifier are always overwritten from the session, so whatever the client
            // posts for these is ignored.
            obj.modifiedBy = ClientInfo.profileID;
            obj.profileID = ClientInfo.profileID;
            adminName = ClientInfo.firstName +" "+ClientInfo.lastName;
            try
            {
            // Every path returns the service's result string as is; if the call throws, result is
            // still empty.
            result = await ServiceLink.Deal.AddEditDeal(obj,adminName);
                if (result == "1") return result.ToString();
                }
            catch (Exception ex)
            {
                return result.ToString();
            }
            return result.ToString();
        }




        #region Seller Profile

        [HttpPost]
        public async Task<JsonResult> GetSellerPersonalInfo(string id)
        {
            // The id argument is ignored; without a session the lookup runs with seller ID 0.
            int SellerID = Session["ClientInfo"] != null ? ((Client)Session["ClientInfo"]).profileID : 0;
            Profile obj = new Profile();
            try
            {
                obj =   await ServiceLink.Seller.GetSellerPersonalInfo(SellerID);
                // The date of birth is also sent as ticks, so the client gets a plain number next
                // to the original value.
                obj.DOBTicks = Convert.ToDateTime(obj.DOB).Ticks;

            }
            catch (Exception ex)
            {

            }
             JsonResult jr  = Json(new JsonValue<Profile>(obj));
             // Raising the cap to Int32.MaxValue lets large profile payloads serialize instead of
             // failing the length check.
             jr.MaxJsonLength = Int32.MaxValue;
            return jr;
        }

        /// <summary>
        /// Follows the same pattern as GetSellerPersonalInfo: session-derived ID, swallowed errors,
        /// and an empty Seller if the call fails.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetSellerWorkInfo(string id)
        {
            int SellerID = Session["ClientInfo"] != null ? ((Client)Session["ClientInfo"]).profileID : 0;
            Entity.Seller obj = new Entity.Seller();
            try
            {
                obj = await ServiceLink.Seller.GetSellerWorkInfo(SellerID);

            }
            catch (Exception ex)
            {

            }
            JsonResult jr = Json(new JsonValue<Entity.Seller>(obj));
            jr.MaxJsonLength = Int32.MaxValue;
            return jr;
        }

        /// <summary>
        /// Account details are loaded for the session seller, with 0 used when no one is signed in.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetSellerAccInfo(string id)
        {
            int SellerID = Session["ClientInfo"] != null ? ((Client)Session["ClientInfo"]).profileID : 0;
            Entity.Seller obj = new Entity.Seller();
            try
            {
                obj =  await ServiceLink.Seller.GetSellerAccInfo(SellerID);
               
            }
            catch (Exception ex)
            {

            }
            JsonResult jr  = Json(new JsonValue<Entity.Seller>(obj));
            jr.MaxJsonLength = Int32.MaxValue;
            return jr;
        }
        [HttpPost]
        public async Task<JsonResult> GetDashboardMeals()
        {
            // With no session a JSON string is returned in place of a list; callers must check for
            // the text "error session", which differs from the "error" text of GetDashboardDeals.
            Client userSessionObject = (Client)Session["ClientInfo"];
            if (userSessionObject == null)
            {
                JsonResult jr1 = Json(new JsonValue<string>("error session"));
                jr1.MaxJsonLength = Int32.MaxValue;
                return jr1;
            }
            int profileID = userSessionObject.profileID;
            List<Meal> obj = new List<Meal>();
            try
            {
                // If the service throws, an empty meal list is sent, which the client cannot tell
                // apart from a seller who has no meals.
                obj = await ServiceLink.Seller.GetSellerDashboardMeals(profileID);
            }
            catch (Exception ex)
            {

            }
           JsonResult jr  = Json(new JsonValue<List<Meal>>(obj));
           jr.MaxJsonLength = Int32.MaxValue;
           return jr;
        }
        [HttpPost]
        public async Task<JsonResult> GetDashboardDeals()
        {
            Client userSessionObject = (Client)Session["ClientInfo"];
            if (userSessionObject == null)
            {
                // The no-session reply here is the string "error", not the "error session" used by
                // GetDashboardMeals.
                JsonResult jr1 = Json(new JsonValue<string>("error"));
                jr1.MaxJsonLength = Int32.MaxValue;
                return jr1;
            }
            int profileID = userSessionObject.profileID;
            List<Entity.Deal> obj = new List<Entity.Deal>();
            try
            {
                // An empty deal list is sent if this call fails.
                obj = await ServiceLink.Seller.GetSellerDashboardDeals(profileID);
            }
            catch (Exception ex)
            {

            }
            JsonResult jr  = Json(new JsonValue<List<Entity.Deal>>(obj));
            jr.MaxJsonLength = Int32.MaxValue;
            return jr;
        }
        #endregion


        #region Seller Orders


        /// <summary>
        /// The id argument is unused; the seller is resolved only from the session client.
        /// </summary>
        public async Task<ActionResult> SellerOrders(string id)
        {
            try
            {
                Entity.Client userSessionObject = (Entity.Client)Session["ClientInfo"];
                if (userSessionObject == null)
                {
                    return RedirectToAction("index", "Home");
                }
                    int profileID = userSessionObject.profileID;
                      Entity.Seller obj = new Entity.Seller();
                    List<Country> objCountry = new List<Country>();
                    List<OrderStatus> objOrderStatus = new List<OrderStatus>();
                    objCountry = await Lookup.GetCountries();
                    obj = await ServiceLink.Seller.GetSellerByID(profileID);
                    // The seller's date of birth is converted to ticks in the same way as in
                    // GetSellerPersonalInfo.
                    obj.profile.DOBTicks = Convert.ToDateTime(obj.profile.DOB).Ticks;
                    objOrderStatus = await Lookup.GetAllOrderStatus();
                    // Only statuses with IDs 3 through 7 are offered; if the lookup returns IDs 1
                    // to 8, the view gets 3, 4, 5, 6 and 7.
                    objOrderStatus = objOrderStatus.Where(o => o.orderStatusID == 3 || o.orderStatusID == 4 || o.orderStatusID == 5 || o.orderStatusID == 6 || o.orderStatusID == 7).ToList();
            
                    // Storing these in session is what lets AddEditDeal1 read FolderID on later
                    // requests.
                    Session["FolderID"] = obj.FolderID;
                     Session["SellerID"] = obj.sellerID;
                    
            
                    string currency = (string)Session["currency"];
                    // As in AddEditDeal1, a missing regID throws here; because this comes after
                    // the session writes, those writes still stand when the catch swallows the
                    // error.
                    ViewBag.regID = (int)Session["regID"];
                    ViewBag.currency = currency;
                    ViewBag.description = obj.description;
                    ViewBag.profileID = profileID;
                    ViewBag.photo = obj.profile.profilePhoto;
                    ViewBag.username = obj.profile.username;
                    ViewBag.displayTitle = obj.displayTitle;
                    ViewBag.rating = obj.avgRating;
                    ViewBag.ListStatus = objOrderStatus;
            }
            catch (Exception ex)
            {

            }

            // The view has no model and depends on ViewBag alone, which may be only partly filled
            // if an earlier step threw.
            return View();
        }


       
        #endregion





    }
}
