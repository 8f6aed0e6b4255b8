/*
 * Serves the seller's order-history and notification pages, the DataTables grid data behind them,
 * and a short notice list for the dashboard. The two page actions read the logged-in Client from
 * Session["ClientInfo"], load that seller, write FolderID and SellerID back into the session and
 * fill ViewBag for the view. They expect "currency" and "regID" to be in the session already. The
 * two grid actions turn a DataTables paging and sorting request into a search model scoped to the
 * session's profileID, and return the service rows as a DataTablesJsonResult. Without a session
 * every action redirects to Home/index, except the dashboard notice, which falls back to seller ID
 * 0.
 */
using DataTables.AspNet.Core;
using DataTables.AspNet.Mvc5;
using Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ServiceLink;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using ValbeDex.Helpers;
using ValbeDex.Helpers.Filters;
using Utilities.ExceptionHandler;

namespace ValbeDex.Controllers
{
    public partial class SellerController : BaseController
    {
        /// <summary>
        /// Renders the order detail page for the order id in the route, with the seller's header
        /// data in ViewBag.
        /// </summary>
        public async Task<ActionResult> OrderDetail(string id)
        {

            try
            {

                // The id is parsed before the session check, so a non-numeric id throws into the
                // empty catch: the view is returned with no redirect and no ViewBag values.
                var OrderID = Int32.Parse(id);

                Client userSessionObject = (Client)Session["ClientInfo"];
                if (userSessionObject == null)
                {
                    return RedirectToAction("index", "Home");
                }
                int profileID = userSessionObject.profileID;
                Entity.Seller sellerObj = new Entity.Seller();
                var objCountry = await Lookup.GetCountries();

                sellerObj = await ServiceLink.Seller.GetSellerByID(profileID);
                sellerObj.profile.DOBTicks = (float)Convert.ToDateTime(sellerObj.profile.DOB).Ticks;
                // Refreshes FolderID and SellerID in the session from the seller just fetched, so
                // they match the logged-in profile.
                Session["FolderID"] = sellerObj.FolderID;
                Session["SellerID"] = sellerObj.sellerID;
                String currency = (String)Session["currency"];
                // Unboxing throws if "regID" is missing or not an int. The empty catch then
                // swallows it, and because no ViewBag entry is set yet, the view renders without
                // any of them.
                int regID = (int)Session["regID"];

                ViewBag.regID = regID;
                ViewBag.currency = currency;
                ViewBag.description = sellerObj.description;
                ViewBag.profileID = profileID;
                ViewBag.photo = sellerObj.profile.profilePhoto;
                ViewBag.username = sellerObj.profile.username;
                ViewBag.displayTitle = sellerObj.displayTitle;
                ViewBag.rating = sellerObj.avgRating;
                ViewBag.id = OrderID;
            }
            catch (Exception ex)
            {
            }
                return View();          

        }
        /// <summary>
        /// Grid feed for order history. The seller filter is always the session's profileID, and
        /// the text filter comes from the DataTables search box in request.Search.Value.
        /// </summary>
        public async Task<ActionResult> GetOrderHistory(IDataTablesRequest request, string searchText, string buyerID, string sellerID, string statusID, string ratingID, DateTime? orderDate)
        {
            DataTablesResponse response = DataTablesResponse.Create(request, "");
            try
            {
                Client userSessionObject = (Client)Session["ClientInfo"];
                if (userSessionObject == null)
                {
                    return RedirectToAction("index", "Home");
                }
                OrderSearchModel orderSearch = new OrderSearchModel();
                // DataTables sends a row offset, which becomes a 1-based page: Start 20 with
                // Length 10 gives page 3. A Length of 0 divides by zero and ends in the error
                // JSON.
                orderSearch.PageNumber = (request.Start / request.Length) + 1;
                orderSearch.PageSize = request.Length;
                orderSearch.SortColumn = "displayTitle";
                orderSearch.SearchedFilterText = request.Search.Value;
                // Empty or null filter arguments become 0. A non-numeric value throws
                // FormatException and is answered with the error JSON.
                orderSearch.buyerID = string.IsNullOrEmpty(buyerID) ? 0 : Int32.Parse(buyerID);
                orderSearch.sellerID = userSessionObject.profileID;
                orderSearch.ratingID = string.IsNullOrEmpty(ratingID) ? 0 : Int32.Parse(ratingID);

                orderSearch.OrderStatusID = string.IsNullOrEmpty(statusID) ? 0 : Int32.Parse(statusID);
                orderSearch.OrderDate = orderDate != null ? orderDate : null;
                // Only the first column that carries sort information is used, identified by its
                // DataTables field name.
                var sortDetails = request.Columns.Where(x => x.Sort != null).Select(y => new DataTableSorting
                {
                    Direction = y.Sort.Direction == SortDirection.Ascending ? SortingDirection.Ascending : SortingDirection.Descending,
                    Column = y.Field
                }).FirstOrDefault();

                if (sortDetails != null)
                {
                    // Only "displayTitle" is recognised, and it sets the column text "
                    // displayTitle" together with the requested direction. Any other column keeps
                    // the default SortColumn and leaves SortDirection at its default.
                    switch (sortDetails.Column)
                    {
                        case "displayTitle":
                            orderSearch.SortColumn = " displayTitle";
                            orderSearch.SortDirection = sortDetails.Direction;
                            break;
                    }
                }
                var orderList = await ServiceLink.Order.GetAllClientOrders(orderSearch);
                // Each returned row carries the total for the whole query, so the first row's
                // TotalRecords is used as both the total and the filtered count. For example, 10
                // rows with TotalRecords 57 give the grid 57 entries over 6 pages. An empty list
                // reports 0.
                response = DataTablesResponse.Create(request, orderList.Count() > 0 ? orderList[0].TotalRecords : orderList.Count(), orderList.Count() > 0 ? orderList[0].TotalRecords : orderList.Count(), orderList);
            }
            catch (Exception ex)
            {
                ExceptionLog.SaveLog(ex);
                // The error object is serialised to a string before Json, so the client receives a
                // JSON string literal holding that text rather than an object or a DataTables
                // response.
                return Json(JObject.FromObject(new { Status = "ERROR", Message = ex.Message }).ToString(), JsonRequestBehavior.AllowGet);
            }
            return new DataTablesJsonResult(response, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Same session, seller lookup and ViewBag setup as OrderDetail, without an order id. Any
        /// exception is swallowed and the view is still returned.
        /// </summary>
        public async Task<ActionResult> Notification()
        {

            try
            {
                Client userSessionObject  = (Client)Session["ClientInfo"];
                if (userSessionObject == null)
                {
                    return RedirectToAction("index", "Home");
                }
                int profileID = userSessionObject.profileID;
                Entity.Seller sellerObj = new Entity.Seller();
                var objCountry = await Lookup.GetCountries();

                 sellerObj = await ServiceLink.Seller.GetSellerByID(profileID);
                sellerObj.profile.DOBTicks = (float)Convert.ToDateTime(sellerObj.profile.DOB).Ticks;
                Session["FolderID"] = sellerObj.FolderID;
                Session["SellerID"] = sellerObj.sellerID;
                String currency = (String)Session["currency"];
                int regID = (int)Session["regID"];

                ViewBag.regID = regID;
                ViewBag.currency = currency;
                ViewBag.description = sellerObj.description;
                ViewBag.profileID = profileID;
                ViewBag.photo = sellerObj.profile.profilePhoto;
                ViewBag.username = sellerObj.profile.username;
                ViewBag.displayTitle = sellerObj.displayTitle;
                ViewBag.rating = sellerObj.avgRating;
            }
            catch (Exception ex)
            {
            }
            return View();
           

        }
        /// <summary>
        /// Grid feed for seller notifications. The scope comes from the session's profileID, passed
        /// to the service beside the search model, and no filters beyond the search box are
        /// applied.
        /// </summary>
        public async Task<ActionResult> GetNotifications(IDataTablesRequest request, string searchText, String profileID)
        {
            DataTablesResponse response = DataTablesResponse.Create(request, "");
            try
            {
                Client userSessionObject = (Client)Session["ClientInfo"];
                if (userSessionObject == null)
                {
                    return RedirectToAction("index", "Home");
                }
                NoticeSearchModel noticeSearch = new NoticeSearchModel();
                // Same offset-to-page conversion as the order grid, with the same divide-by-zero
                // case when Length is 0.
                noticeSearch.PageNumber = (request.Start / request.Length) + 1;
                noticeSearch.PageSize = request.Length;
                noticeSearch.SortColumn = "displayTitle";
                noticeSearch.SearchedFilterText = request.Search.Value;
                int ID = userSessionObject.profileID;
                var sortDetails = request.Columns.Where(x => x.Sort != null).Select(y => new DataTableSorting
                {
                    Direction = y.Sort.Direction == SortDirection.Ascending ? SortingDirection.Ascending : SortingDirection.Descending,
                    Column = y.Field
                }).FirstOrDefault();

                if (sortDetails != null)
                {
                    // Same single-column sort mapping as the order grid: only "displayTitle"
                    // changes the sort.
                    switch (sortDetails.Column)
                    {
                        case "displayTitle":
                            noticeSearch.SortColumn = " displayTitle";
                            noticeSearch.SortDirection = sortDetails.Direction;
                            break;
                    }
                }

                var noticeList = await ServiceLink.Notification.GetAllSellerNotifications(noticeSearch, ID);
                // Totals are again read from the first row's TotalRecords, or 0 when no
                // notifications come back.
                response = DataTablesResponse.Create(request, noticeList.Count() > 0 ? noticeList[0].TotalRecords : noticeList.Count(), noticeList.Count() > 0 ? noticeList[0].TotalRecords : noticeList.Count(), noticeList);
            }
            catch (Exception ex)
            {
                ExceptionLog.SaveLog(ex);
                return Json(JObject.FromObject(new { Status = "ERROR", Message = ex.Message }).ToString(), JsonRequestBehavior.AllowGet);
            }
            return new DataTablesJsonResult(response, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// POST-only endpoint that returns the seller's top notices as { result: [...] } for the
        /// dashboard.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetSellerDashboardNotice()
        {
            int sellerID = 0;
            List<Entity.Notification> result = new List<Entity.Notification>();
            try
            {
                Client userSessionObject = (Client)Session["ClientInfo"];
                // Without a session, sellerID stays 0 and the service is still called with that
                // value.
                if (userSessionObject != null)
                {
                    sellerID = userSessionObject.profileID;
                }
                
                // If this call throws, the empty catch leaves result as the empty list, so the
                // client gets { result: [] } instead of an error.
                result = await ServiceLink.Notification.GetSellerTopNotice(sellerID);
            }
            catch (Exception ex)
            {

            }
            var resultJS = Json(new { result });
            // Raises the serializer's length limit so a large notice list is not rejected when the
            // result is written.
            resultJS.MaxJsonLength = int.MaxValue;
            return resultJS;
        }
    }
}
