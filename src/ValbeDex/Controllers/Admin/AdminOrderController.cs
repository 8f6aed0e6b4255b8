/*
 * An MVC controller behind an order listing and order detail pages. Index turns away requests
 * without a UserInfo session entry, loads four lookup lists into session on first use, and passes
 * them to the view, two of them as JSON option arrays. GetAllOrders serves a DataTables grid with
 * server-side paging: it turns the grid request and the filter parameters into an
 * OrderSearchModel, calls the order service, and takes the total count from the first returned
 * row. ViewDetail renders a page for one order id, and GetOrderDetails returns that order as JSON
 * on POST.
 */
using DataTables.AspNet.Core;
using DataTables.AspNet.Mvc5;
using Entity;
using Newtonsoft.Json.Linq;
using ServiceLink;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ValbeDex.Controllers.Admin
{
    public class AdminOrderController : Controller
    {
        // GET: AdminOrder
        public async Task<ActionResult> Index()
        {
            List<Seller> objListSeller = new List<Seller>();
            List<Profile> objListBuyer = new List<Profile>();
            List<Rating> objListRating = new List<Rating>();
            List<OrderStatus> objListOrderStatus = new List<OrderStatus>();
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            User userInfo = new User();

            // Without a logged-in user in session, the request goes back to Home before any lookup
            // list is fetched.
            if (Session["UserInfo"] != null)
            {
                userInfo = (User)Session["UserInfo"];
            }
            else
            {
                return RedirectToAction("Index", "Home");
            }
            // Each lookup list is fetched once per session and then reused, so later changes to
            // sellers, buyers, ratings or statuses show up only after that session entry is gone.
            if (Session["ListSellerInfo"] == null)
            {
                objListSeller = await Lookup.GetAllSellers();
                Session["ListSellerInfo"] = objListSeller;
            }
            else
            {
                objListSeller = (List<Seller>)Session["ListSellerInfo"];
            }
            if (Session["ListBuyerInfo"] == null)
            {
                objListBuyer = await Lookup.GetAllBuyers();
                Session["ListBuyerInfo"] = objListBuyer;
            }
            else
            {
                objListBuyer = (List<Profile>)Session["ListBuyerInfo"];
            }
            if (Session["ListRatings"] == null)
            {
                objListRating = await Lookup.GetAllRatings();
                Session["ListRatings"] = objListRating;
            }
            else
            {
                objListRating = (List<Rating>)Session["ListRatings"];
            }
            if (Session["ListOrderStatus"] == null)
            {
                objListOrderStatus = await Lookup.GetAllOrderStatus();
                Session["ListOrderStatus"] = objListOrderStatus;
            }
            else
            {
                objListOrderStatus = (List<OrderStatus>)Session["ListOrderStatus"];
            }

            // The display text fills both value and text, and the id goes into datafield. For
            // example, seller profileID 7 titled "Acme" becomes {value:"Acme", text:"Acme",
            // datafield:"7"}.
            ViewBag.ListSeller = serializer.Serialize(new SelectList(objListSeller, "profileID", "displayTitle").Select(r => new { value = r.Text, text = r.Text, datafield = r.Value }));
            ViewBag.ListBuyer = serializer.Serialize(new SelectList(objListBuyer, "profileID", "fullName").Select(r => new { value = r.Text, text = r.Text, datafield = r.Value }));
            // Statuses and ratings go to the view as typed lists, not as serialized JSON.
            ViewBag.ListOrderStatus = objListOrderStatus;
            ViewBag.ListRating = objListRating;
            ViewBag.name = userInfo.username;
            ViewBag.photo = userInfo.profilePhoto;
            ViewBag.userInfo = userInfo;
         
            return View("Index");
        }

        // GET: AdminOrder
        public async Task<ActionResult> GetAllOrders(IDataTablesRequest request, string searchText, string buyerID, string sellerID, string statusID, string ratingID, DateTime? orderDate)
        {
            DataTablesResponse response = DataTablesResponse.Create(request, string.Empty);
            try
            {
                OrderSearchModel orderSearch = new OrderSearchModel();

                // The page number comes from the row offset. Start 20 with Length 10 gives page 3.
                // A Length of 0 throws DivideByZeroException, which the catch below turns into the
                // error JSON.
                orderSearch.PageNumber = (request.Start / request.Length) + 1;
                orderSearch.PageSize = request.Length;
                orderSearch.SortColumn = "displayTitle";
                orderSearch.SearchedFilterText = request.Search.Value;
                // An empty filter becomes 0. Non-numeric text makes int.Parse throw, which also
                // ends in the catch.
                orderSearch.buyerID = string.IsNullOrEmpty(buyerID) ? 0 : int.Parse(buyerID);
                orderSearch.sellerID = string.IsNullOrEmpty(sellerID) ? 0 : int.Parse(sellerID);
                orderSearch.ratingID = string.IsNullOrEmpty(ratingID) ? 0 : int.Parse(ratingID);
                orderSearch.OrderStatusID = string.IsNullOrEmpty(statusID) ? 0 : int.Parse(statusID);
                orderSearch.OrderDate = orderDate.HasValue ? orderDate : null;

                // Only the first column that carries sort information is used; any further sort
                // columns are ignored.
                var sortDetails = (from x in request.Columns
                                   where x.Sort != null
                                   select new DataTableSorting
                                   {
                                       Direction = (x.Sort.Direction == SortDirection.Ascending) ? SortingDirection.Ascending : SortingDirection.Descending,
                                       Column = x.Field
                                   }).FirstOrDefault();

                if (sortDetails != null)
                {
                    // Only displayTitle is mapped. Sorting on any other column keeps the default
                    // SortColumn and leaves SortDirection unset.
                    switch (sortDetails.Column)
                    {
                        case "displayTitle":
                            orderSearch.SortColumn = " displayTitle";
                            orderSearch.SortDirection = sortDetails.Direction;
                            break;
                    }
                }

                List<Entity.Order> orderList = await ServiceLink.Order.GetAllOrders(orderSearch);
                // Both the total and the filtered counts come from TotalRecords on the first row,
                // which the service evidently repeats on each row. An empty result reports 0 for
                // both.
                response = DataTablesResponse.Create(request, orderList.Count > 0 ? orderList[0].TotalRecords : orderList.Count, orderList.Count > 0 ? orderList[0].TotalRecords : orderList.Count, orderList);
            }
            catch (Exception ex)
            {
                Utilities.ExceptionHandler.ExceptionLog.SaveLog(ex);
                // On failure the grid gets a serialized string with STATUS and MESSAGE instead of
                // a DataTables response.
                return Json(JObject.FromObject(new { STATUS = "ERROR", MESSAGE = ex.Message }).ToString(), JsonRequestBehavior.AllowGet);
            }

            return new DataTablesJsonResult(response, JsonRequestBehavior.AllowGet);
        }

        // GET: AdminOrder/ViewDetail/5
        public ActionResult ViewDetail(int id)
        {
            // Same session guard as Index.
            User userInfo = new User();
            if (Session["UserInfo"] != null)
            {
                userInfo = (User)Session["UserInfo"];
            }
            else
            {
                return RedirectToAction("Index", "Home");
            }
            // Only the id reaches the view; the order itself is not loaded by this action.
            ViewBag.id = id;
            ViewBag.name = userInfo.username;
            ViewBag.photo = userInfo.profilePhoto;
            ViewBag.userInfo = userInfo;
            return View();
        }

        [HttpPost]
        public async Task<JsonResult> GetOrderDetails(string id)
        {
            // The parse sits outside the try, so a non-numeric id throws instead of returning
            // JSON.
            int orderID = int.Parse(id);
            Entity.Order objOrderDetails = new Entity.Order();

            // Any service exception is swallowed, so the client receives the empty Order created
            // above rather than an error.
            try
            {
                objOrderDetails = await ServiceLink.Order.GetOrderDetail(orderID);
            }
            catch (Exception) { }

            var jsonResult = Json(new { objOrderDetails = objOrderDetails });
            // Raising MaxJsonLength keeps a large order from exceeding the serializer's default
            // size limit.
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }
    }
}
