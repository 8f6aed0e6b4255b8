/*
 * Builds the public home page and the become-a-seller page, with the login filter excluded so
 * visitors who are not logged in can reach both. Index reads per-session state (the logged-in
 * client, pending order IDs, cart meal and deal IDs, cached categories, and country, currency,
 * unit and halal choices) and combines it with lookups and facade queries into ViewBag and
 * ViewData for the view. Order IDs left in the session are assigned to the logged-in buyer and
 * then removed from the session. Any exception in either action becomes a 400 response carrying
 * the exception message.
 */
using ServiceLink;
using ServiceLink.Facade;
using Entity;
using System.Collections.Generic;
using System.Web.Mvc;
using System.Web;
using ValbeDex.Helpers.Filters;
using System;
using System.Linq;
using System.Threading.Tasks;
using ValbeDex.Models;

namespace ValbeDex.Controllers
{
    using Utilities = ValbeDex.Models.Utilities;

    [ExcludeFilter(typeof(LoginFilterAttribute))]
    public partial class HomeController : BaseController
    {
        /// <summary>
        /// Output caching is switched off because the page content depends on the current session.
        /// </summary>
        [OutputCache(NoStore = true, Duration = 0)]
        public async Task<ActionResult> Index(string Page = "")
        {
            try
            {
                string revealMyPass = global::Utilities.Encryption.passwordDecrypt("");

                List<Category> objListCategory = new List<Category>();
                int profileID = 0;
                string photo = string.Empty;
                string username = string.Empty;
                bool? isSeller = false;
                int countryID = 0;

                string currency = string.Empty;
                string unit = string.Empty;
                bool isHalal = false;
                int CartCount = 0;
                if (!string.IsNullOrEmpty(Page))
                {
                    ViewData["Page"]=Page;
                }

                List<Country> objCountry = await ServiceLink.Lookup.GetCountries();

                // The ClientInfo session entry is null for anonymous visitors, which leaves
                // profileID at 0 and skips the order hand-over below.
                Client userSessionObject = (Client)Session["ClientInfo"];
                if (userSessionObject != null)
                {
                    profileID = userSessionObject.profileID;
                    photo = userSessionObject.profilePhoto;
                    username = userSessionObject.username;
                    isSeller = userSessionObject.isSeller;
                    
                    // The profile photo is read again from the database for the view, separately
                    // from the photo held in the session object.
                    User user = new UserFacade().GetUserByID(profileID, Utilities.getConnectionString());
                    ViewData["profilePhoto"]= user.profilePhoto;
                }

                // Pending orders are only handed over once a profile is known. The session entry
                // is cleared after the loop, so each stored order is updated once.
                if (Session["CurrentOrderID"] != null && profileID > 0)
                {
                    string OrderID = (string)Session["CurrentOrderID"];
                    // The stored value is a comma-separated ID list. For example, "12,15," becomes
                    // "12,15" and splits to 12 and 15.
                    OrderID = OrderID.TrimEnd(',');

                    string[] IDs = OrderID.Split(',');
                    foreach (var id in IDs)
                    {
                        // Empty entries, such as the middle one in "12,,15", are skipped. A
                        // non-numeric entry makes Convert.ToInt32 throw, and the catch turns that
                        // into a 400.
                        if (id != "")
                        {
                            // Each order first gets the current profile as its buyer, and its
                            // status is then set to 1 for the same profile.
                            var singleOrder = new OrderFacade().UpdateBuyerIDInOrder(Convert.ToInt32(id), profileID, Utilities.getConnectionString());
                            var order = new OrderFacade().UpdateOrderStatusByOrderID(Convert.ToInt32(id), 1, profileID, Utilities.getConnectionString());
                        }
                    }
                    Session["CurrentOrderID"] = null;
                }

                if (Session["CartmealID"] != null)
                {
                    ViewData["CartmealID"] = (string)Session["CartmealID"];
                    // The cart count is the number of comma-separated IDs. For example, meals
                    // "4,7" and deals "9" give 2 + 1 = 3.
                    CartCount = ((string)ViewData["CartmealID"]).ToString().Split(',').Count();
                }
                if (Session["CartdealID"] != null)
                {
                    ViewData["CartdealID"] = (string)Session["CartdealID"];
                    CartCount = CartCount + ((string)ViewData["CartdealID"]).ToString().Split(',').Count();
                }
               
                // Categories are fetched only on the first visit in a session and are reused from
                // the session after that.
                if (Session["ListCategoryInfo"] == null)
                {
                    objListCategory = await ServiceLink.Lookup.GetAllCategories();
                    Session["ListCategoryInfo"] = objListCategory;
                }
                else
                {
                    objListCategory = (List<Category>)Session["ListCategoryInfo"];
                }
                if(Session["countryID"] != null)
                {
                    countryID = (int)Session["countryID"];
                }
                if (Session["currency"] != null)
                {
                    currency = (string)Session["currency"];
                }
                if (Session["unit"] != null)
                {
                    unit = (string)Session["unit"];
                }
                if (Session["halal"] != null)
                {
                    isHalal = (bool)Session["halal"];
                }

                ViewBag.CountryID = countryID;
                ViewBag.Currency = currency;
                ViewBag.unit = unit;
                ViewBag.halal = isHalal;

                ViewBag.ListCategories = objListCategory;
                ViewBag.profileID = profileID;
                ViewBag.photo = photo;
                ViewBag.username = username;
                ViewBag.isSeller = isSeller;
                ViewBag.fbAppID = System.Configuration.ConfigurationManager.AppSettings["FacebookAppID"];
                ViewBag.fbAppKey = System.Configuration.ConfigurationManager.AppSettings["FacebookAppSecret"];
                ViewBag.gglAppID = System.Configuration.ConfigurationManager.AppSettings["ClientID"];
                ViewBag.gglAppKey = System.Configuration.ConfigurationManager.AppSettings["ClientSecret"];

                ViewBag.ListCountries = objCountry;

                ViewBag.PopularSellers = new SellerFacade().GetPopularSeller(2, "", Utilities.getConnectionString());
                ViewBag.PopularFoods = new MealFacade().GetPopularFoods(2, "", Utilities.getConnectionString());

                Deal TopDeal = new DealFacade().GetTopDeal(Utilities.getConnectionString());
                // If GetTopDeal returns null, the field access here throws, and the request ends
                // as a 400.
                TopDeal.dealItemList = new DealFacade().ListDealItemsByDealID(Convert.ToInt32(TopDeal.dealID), Utilities.getConnectionString());
                foreach (var DealItem in TopDeal.dealItemList)
                {
                    // The deal's CalculatedByMeal accumulates the sum of its item meals' prices.
                    // Items whose meal is not found add nothing.
                    var meal = new MealFacade().GetMealByID(Convert.ToInt32(DealItem.mealID), Utilities.getConnectionString());
                    if (meal != null)
                        TopDeal.CalculatedByMeal = TopDeal.CalculatedByMeal + Convert.ToDecimal(meal.price);
                }
                ViewBag.Deal = TopDeal;


                // CartItemsCount is set only when the cart is non-empty, so the view sees no entry
                // for an empty cart.
                if (CartCount > 0)
                {
                    ViewData["CartItemsCount"] = CartCount;
                }

                return View();
            }
            catch (Exception e)
            {
                return new HttpStatusCodeResult(400, e.Message);
            }
        }


        [OutputCache(NoStore = true, Duration = 0)]
        public async Task<ActionResult> BecomeASeller()
        {
            try
            {
                // The seller page renders its view with no model or session data.
                return View();
            }
            catch (Exception e)
            {
                return new HttpStatusCodeResult(400, e.Message);
            }
        }

        

    }
}
