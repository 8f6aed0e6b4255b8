/*
 * Serves the admin page for featured-user requests and the AJAX endpoints behind it. Index needs
 * the logged-in User stored under the "UserInfo" session key. GetAllUsers turns a DataTables
 * paging, sorting and search request into a SellerSearchModel, fetches one page through
 * FeaturedUser.GetAllFeatureRequest and wraps it for the grid. MarkStatus sends a status change
 * for one request, tagged with the session user's profileID.
 */
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using Entity;
using ServiceLink;
using System.Linq;
using DataTables.AspNet.Mvc5;
using DataTables.AspNet.Core;
using Utilities.ExceptionHandler;
using Newtonsoft.Json.Linq;

namespace ValbeDex.Controllers.Admin
{
    public class AdminFeatureUserController : Controller
    {
        // GET: AdminFeatureUser
        public ActionResult Index()
        {
            User userInfo = new User();
            if (Session["UserInfo"] != null)
            {
                userInfo = (User)Session["UserInfo"];
            }
            else
            {
                // Without a session user, the request goes to Home's Index instead of rendering
                // the admin page.
                return RedirectToAction("Index", "Home");
            }
            ViewBag.name = userInfo.username;
            ViewBag.photo = userInfo.profilePhoto;
            ViewBag.userInfo = userInfo;
            return View("Index");
        }
        public async Task<ActionResult> GetAllUsers(IDataTablesRequest request, string searchText)
        {
            var response = DataTablesResponse.Create(request, "");
            try
            {
                var Search = new SellerSearchModel();
                // DataTables sends a row offset, but the search model wants a 1-based page: Start
                // 20 with Length 10 gives page 3.
                Search.PageNumber = (request.Start / request.Length) + 1;
                Search.PageSize = request.Length;
                Search.SortColumn = " displayTitle";
                Search.SearchedFilterText = request.Search.Value;

                // SingleOrDefault allows at most one sorted column. With two, it throws and the
                // catch answers with the error JSON.
                var sortDetails = request.Columns.Where(x => x.Sort != null)
                    .Select(y => new DataTableSorting
                    {
                        Direction = y.Sort.Direction == DataTables.AspNet.Core.SortDirection.Ascending ? SortingDirection.Ascending : SortingDirection.Descending,
                        Column = y.Field
                    }).SingleOrDefault();

                if (sortDetails != null)
                {
                    // Only these four fields change the sort. Any other field keeps "
                    // displayTitle" and leaves SortDirection as the model set it.
                    switch (sortDetails.Column)
                    {
                        case "email":
                            Search.SortColumn = " email";
                            Search.SortDirection = sortDetails.Direction;
                            break;
                        case "firstName":
                            Search.SortColumn = " firstName";
                            Search.SortDirection = sortDetails.Direction;
                            break;
                            case "lastName":
                            Search.SortColumn = " lastName";
                            Search.SortDirection = sortDetails.Direction;
                            break;
                        case "displayTitle":
                            Search.SortColumn = " displayTitle";
                            Search.SortDirection = sortDetails.Direction;
                            break;
                    }
                }

                var userList = await FeaturedUser.GetAllFeatureRequest(Search);
                // Each row carries the full match count, so the first row supplies both the total
                // and the filtered count. For example, 25 matches shown 10 at a time report 25 and
                // 25, and an empty page reports 0.
                response = DataTablesResponse.Create(request, userList.Count() > 0 ? userList[0].TotalRecords : userList.Count(), userList.Count() > 0 ? userList[0].TotalRecords : userList.Count(), userList);
            }
            catch (Exception ex)
            {
                ExceptionLog.SaveLog(ex);
                // JObject.ToString yields JSON text that Json serializes again, so the client
                // receives a quoted string rather than an object.
                return Json(JObject.FromObject(new { Status = "ERROR", ex.Message }).ToString(), JsonRequestBehavior.AllowGet);
            }
            return new DataTablesJsonResult(response, JsonRequestBehavior.AllowGet);
        }
        [HttpPost]
        public async Task<JsonResult> MarkStatus(string requestID, int statusID)
        {
            string result = string.Empty;
            // This is parsed outside the try, so a non-numeric requestID throws from the action
            // instead of returning JSON.
            int RequestID = int.Parse(requestID);
            int AdminID = 0;
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                AdminID = userInfo.profileID;
            }
            try
            {
                // AdminID is 0 when the session holds no user. If the service throws, the client
                // receives data as an empty string.
                result = await FeaturedUser.MarkFeatureStatus(statusID, RequestID,AdminID);
            }
            catch (Exception)
            {

            }
            var jsonData = Json(new { data = result });
            jsonData.MaxJsonLength = int.MaxValue;
            return jsonData;
        }
    }
}
