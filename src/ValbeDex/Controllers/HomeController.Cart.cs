/*
 * Serves the cart and checkout side of the home controller. Two page actions put the signed-in
 * client's profile and a session-cached category list into ViewBag before rendering. The posted
 * actions are AJAX endpoints that pass order, delivery-address, status and country requests to the
 * ServiceLink layer and wrap each answer in JSON. State is shared through the ASP.NET session:
 * "ClientInfo" holds the signed-in Client, "ListCategoryInfo" caches categories, SetCountryData
 * fills the country keys, and AddMealtoCart keeps guest order IDs in "CurrentOrderID". Each
 * service call sits in a try block whose catch keeps the default result, so a failure reaches the
 * browser as an empty string, an empty list or the initial object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ValbeDex.Helpers.Filters;
using ServiceLink;
using Entity;
using System.Threading.Tasks;
using Utilities;
using System.Configuration;

namespace ValbeDex.Controllers
{
    public partial class HomeController : BaseController
    {
        /// <summary>
        /// Renders the terms page with the same header data as ContactUs: login identity,
        /// categories, and the social sign-in settings read from configuration.
        /// </summary>
        public async Task<ActionResult> TermConditions()
        {
            #region Seller or Buyer Login

            // These defaults are what the view gets for a guest: profile 0, empty photo and name,
            // and not a seller.
            int profileID = 0;
            string photo = string.Empty;
            string username = string.Empty;
            bool? isSeller = false;

            // The "ClientInfo" entry is only non-null once a client has signed in; a missing key
            // casts to null and the guest defaults stay.
            var userSessionObject = (Client)this.Session["ClientInfo"];

            if (userSessionObject != null)
            {
                profileID = userSessionObject.profileID;
                photo = userSessionObject.profilePhoto;
                username = userSessionObject.username;
                isSeller = userSessionObject.isSeller;
            }

            #endregion

            #region List Category

            List<Category> objListCategory = new List<Category>();

            // Categories are fetched once per session and then served from the session copy, so a
            // change to categories is not seen until the session is new or this key is cleared.
            if (Session["ListCategoryInfo"] == null)
            {
                objListCategory = await Lookup.GetAllCategories();
                Session["ListCategoryInfo"] = objListCategory;
            }
            else
            {
                objListCategory = (List<Category>)Session["ListCategoryInfo"];
            }

            #endregion

            #region prepare data to client side

            ViewBag.ListCategories = objListCategory;
            ViewBag.profileID = profileID;
            ViewBag.photo = photo;
            ViewBag.username = username;
            ViewBag.isSeller = isSeller;

            // Both Facebook and Google settings go to the view, which uses them for the sign-in
            // widgets on the page header.
            ViewBag.fbAppID = ConfigurationManager.AppSettings["FacebookAppID"];
            ViewBag.fbAppKey = ConfigurationManager.AppSettings["FacebookAppSecret"];

            ViewBag.gglAppID = ConfigurationManager.AppSettings["ClientID"];
            ViewBag.gglAppKey = ConfigurationManager.AppSettings["ClientSecret"];

            #endregion

            return View();
        }

        /// <summary>
        /// Builds the same ViewBag as TermConditions step for step; a change to the header data has
        /// to be made in both actions.
        /// </summary>
        public async Task<ActionResult> ContactUs()
        {
            #region Seller or Buyer Login

            int profileID = 0;
            string photo = string.Empty;
            string username = string.Empty;
            bool? isSeller = false;

            var userSessionObject = (Client)this.Session["ClientInfo"];

            if (userSessionObject != null)
            {
                profileID = userSessionObject.profileID;
                photo = userSessionObject.profilePhoto;
                username = userSessionObject.username;
                isSeller = userSessionObject.isSeller;
            }

            #endregion

            #region List Category

            List<Category> objListCategory = new List<Category>();

            if (Session["ListCategoryInfo"] == null)
            {
                objListCategory = await Lookup.GetAllCategories();
                Session["ListCategoryInfo"] = objListCategory;
            }
            else
            {
                objListCategory = (List<Category>)Session["ListCategoryInfo"];
            }

            #endregion

            #region prepare data to client side

            ViewBag.ListCategories = objListCategory;
            ViewBag.profileID = profileID;
            ViewBag.photo = photo;
            ViewBag.username = username;
            ViewBag.isSeller = isSeller;

            ViewBag.fbAppID = ConfigurationManager.AppSettings["FacebookAppID"];
            ViewBag.fbAppKey = ConfigurationManager.AppSettings["FacebookAppSecret"];

            ViewBag.gglAppID = ConfigurationManager.AppSettings["ClientID"];
            ViewBag.gglAppKey = ConfigurationManager.AppSettings["ClientSecret"];

            #endregion

            return View();
        }

        [HttpPost]
        public async Task<JsonResult> GetBuyerOrderBySeller(string sellerID, string buyerID, string dateTimeTick)
        {
            int sID = 0;
            int bID = 0;
            // The tick count comes from the browser and is parsed outside the try block, so a
            // missing or non-numeric value throws before any service call instead of returning an
            // empty result.
            DateTime currDate = new DateTime(Int64.Parse(dateTimeTick));
            sID = int.Parse(sellerID);
            Client userSessionObject = (Client)Session["ClientInfo"];
            // The buyer is taken from the session, not from the posted buyerID, which is never
            // read; a guest is sent to the service as buyer 0.
            bID = userSessionObject != null ? userSessionObject.profileID : 0;
            List<Entity.Order> obj = new List<Entity.Order>();
            try
            {
                obj = await ServiceLink.Order.GetBuyerIncompleteOrder(sID, bID, currDate);
            }
            catch (Exception ex)
            {

            }

            // Setting MaxJsonLength to int.MaxValue lifts the serializer's default length limit,
            // so a long order list does not fail when serialized; the same holds for every JSON
            // action below.
            JsonResult jsonResult = Json(new { result = obj });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        [HttpPost]
        public async Task<JsonResult> SetCountryData(string id)
        {
            // Only the posted id is used, and int.Parse throws on a non-numeric id before the try
            // block.
            int cID = int.Parse(id);
            Entity.Country obj = new Entity.Country();
            try
            {
                // If the lookup returns null, the first property read below throws. The catch
                // absorbs it, no session key is set, and the response carries a null result.
                obj = await ServiceLink.Country.GetCountryByID(cID);
                // These session values are what other pages read for the buyer's currency sign,
                // unit, halal flag and rate, so they change only when this action succeeds.
                Session["countryID"] = obj.countryID;
                Session["currency"] = obj.currSign;
                Session["unit"] = obj.unit;
                Session["halal"] = obj.isHalal;
                Session["rate"] = obj.rate;
            }
            catch (Exception ex)
            {

            }

            JsonResult jsonResult = Json(new { result = obj });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        [HttpPost]
        public async Task<JsonResult> AddMealtoCart(Entity.Order obj, string dateTimeTick)
        {
            string result = string.Empty;
            DateTime currDate = new DateTime(Int64.Parse(dateTimeTick));
            // The order date comes from the client's tick count, not server time, so the stored
            // date follows the browser's clock.
            obj.orderDate = currDate;
            try
            {
                result = await ServiceLink.Order.AddEditOrder(obj);
                // Guests have no profile, so each order added with a "1" reply is appended to a
                // comma list. The first add of order 12 casts null to string and gives "12,";
                // adding 15 then gives "12,15,", always with a trailing comma.
                if (Session["ClientInfo"] == null && result == "1")
                    Session["CurrentOrderID"] = (string)Session["CurrentOrderID"] + obj.orderID + ",";
            }
            catch (Exception ex)
            {

            }

            JsonResult jsonResult = Json(new { result = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        [HttpPost]
        public async Task<JsonResult> DeleteMeal(int buyerID, int orderID)
        {
            string result = string.Empty;
            Client userSessionObject = (Client)Session["ClientInfo"];
            // The posted buyerID is replaced by the session profile ID, or 0 for a guest, so the
            // service sees only the signed-in buyer.
            buyerID = userSessionObject != null ? userSessionObject.profileID : 0;
            try
            {
                result = await ServiceLink.Order.DeleteMeal(buyerID, orderID);
            }
            catch (Exception ex)
            {

            }

            JsonResult jsonResult = Json(new { result = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        [HttpPost]
        public async Task<JsonResult> DeleteMealItem(int buyerID, int orderItemID)
        {
            string result = string.Empty;
            Client userSessionObject = (Client)Session["ClientInfo"];
            // Same rule as DeleteMeal: the buyer comes from the session, and only the item ID is
            // taken from the request.
            buyerID = userSessionObject != null ? userSessionObject.profileID : 0;
            try
            {
                result = await ServiceLink.Order.DeleteOrderItem(buyerID, orderItemID);
            }
            catch (Exception ex)
            {

            }

            JsonResult jsonResult = Json(new { result = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        [HttpPost]
        public async Task<JsonResult> AddOrderDeliveryAddress(List<OrderDeliveryAddress> uadd, string price, string comment, string address)
        {
            string result = string.Empty;
            try
            {
                // The service takes address, comment and price in a different order from this
                // action's parameters, and all three are passed as received strings.
                result = await ServiceLink.Order.AddOrderDeliveryAddress(uadd, address, comment, price);
            }
            catch (Exception ex)
            {

            }

            JsonResult jsonResult = Json(new { result = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        [HttpPost]
        public async Task<JsonResult> AddBuyerDeliveryAddress(UserAddress addrs)
        {
            string result = string.Empty;
            Client userSessionObject = (Client)Session["ClientInfo"];
            // The address is always stamped with the session profile, overwriting any profileID
            // the client posted; a guest's address is saved under profile 0.
            addrs.profileID = userSessionObject != null ? userSessionObject.profileID : 0;
            try
            {
                result = await ServiceLink.Order.AddBuyerDeliveryAddress(addrs);
            }
            catch (Exception ex)
            {

            }

            JsonResult jsonResult = Json(new { result = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        [HttpPost]
        public async Task<JsonResult> UpdateOrderStatus(int orderID, int statusID, string dateTimeTick)
        {
            string result = string.Empty;
            // The status change date uses the browser's tick count, like the other dated actions
            // here.
            DateTime currDate = new DateTime(Int64.Parse(dateTimeTick));
            try
            {
                result = await ServiceLink.Order.UpdateOrderStatus(orderID, statusID, currDate);
            }
            catch (Exception ex)
            {

            }

            JsonResult jsonResult = Json(new { result = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Not marked HttpPost and returns a plain string, so MVC writes the service's answer as
        /// text; the notification fields are passed to the service in the order title, notice,
        /// sender, receiver, date, seller flag.
        /// </summary>
        public async Task<string> AddNoticeOnChange(Entity.Notification note)
        {
            string result = string.Empty;
            try
            {
                result =  await ServiceLink.Notification.AddOrderNotification(note.title, note.notice, note.senderID, note.receiverID, note.noticeDate, note.isSeller);
            }
            catch (Exception ex)
            {

            }
            return result;
        }

        [HttpPost]
        public async Task<JsonResult> GetBuyerCheckOutOrders(int buyerID, string dateTimeTick)
        {
            List<Entity.Order> result = new List<Entity.Order>();
            DateTime currDate = new DateTime(Int64.Parse(dateTimeTick));
            Client userSessionObject = (Client)Session["ClientInfo"];
            // As in the other buyer actions, the session profile ID overrides the posted buyerID
            // before the checkout lookup.
            buyerID = userSessionObject != null ? userSessionObject.profileID : 0;
            try
            {
                result = await ServiceLink.Order.GetBuyerCheckOutOrders(buyerID, currDate);
            }
            catch (Exception ex)
            {

            }

            JsonResult jsonResult = Json(new { result = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        [HttpPost]
        public async Task<JsonResult> GetBuyerAddress(int buyerID, string dateTimeTick)
        {
            List<UserAddress> result = new List<UserAddress>();
            DateTime currDate = new DateTime(Int64.Parse(dateTimeTick));
            Client userSessionObject = (Client)Session["ClientInfo"];
            // The buyer again comes from the session, and only that profile ID is passed to the
            // address lookup.
            buyerID = userSessionObject != null ? userSessionObject.profileID : 0;
            try
            {
                result = await ServiceLink.Order.GetBuyerAddress(buyerID);
            }
            catch (Exception ex)
            {

            }

            JsonResult jsonResult = Json(new { result = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }
    }
}
