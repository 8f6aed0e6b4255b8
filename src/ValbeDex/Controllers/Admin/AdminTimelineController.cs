/*
 * Serves an admin timeline page and a server-side DataTables endpoint that pages timeline log
 * entries for the signed-in user. Both actions read the User kept in session under "UserInfo".
 * Index sends visitors without it to Home, while the data action goes on with profile ID 0. The
 * data action turns the DataTables paging and sort request into a TimelineSearchModel, awaits
 * Timeline.GetUserTimeline, and wraps the rows with their total count.
 */
using DataTables.AspNet.Mvc5;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Utilities.ExceptionHandler;
using DataTables.AspNet.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.AspNet.Identity;
using Entity;
using System.Threading.Tasks;
using ServiceLink;

namespace ValbeDex.Controllers.Admin
{
    public class AdminTimelineController : Controller
    {
        public ActionResult Index()
        {
            User userInfo = new User();
            if (Session["UserInfo"] != null)
            {
                userInfo = (User)Session["UserInfo"];
            }
            else
            {
                return RedirectToAction("Index", "Home");
            }
            ViewBag.name = userInfo.username;
            ViewBag.photo = userInfo.profilePhoto;
            ViewBag.userInfo = userInfo;
            return View();
        }



        public async Task<ActionResult> GetAdminUserTimeline(IDataTablesRequest request, string searchText)
        {
            DataTablesResponse response = DataTablesResponse.Create(request, "");
            int AdminID = 0;
            User userInfo = new User();
            if (Session["UserInfo"] != null)
            {
                userInfo = (User)Session["UserInfo"];

                AdminID = userInfo.profileID;
            }
            try
            {
               

                TimelineSearchModel Search = new TimelineSearchModel();
                // Converts the row offset to a 1-based page: Start 20 and Length 10 give 20 / 10 +
                // 1 = 3.
                Search.PageNumber = request.Start / request.Length + 1;
                Search.PageSize = request.Length;
                Search.SortColumn = "name";
                Search.SearchedFilterText = request.Search.Value;
                Search.profileID = AdminID;
                // Only the first column that carries a sort is used.
                var sortDetails = request.Columns.Where(x=>x.Sort!=null).Select(y => new DataTableSorting
                {
                    Direction = y.Sort.Direction == SortDirection.Ascending ? SortingDirection.Ascending : SortingDirection.Descending,
                    Column = y.Field
                }).FirstOrDefault();

                if (sortDetails != null)
                {
                  
                    // Only "description" changes the sort, and it also copies the direction; any
                    // other column keeps "name" and leaves SortDirection unset.
                    switch (sortDetails.Column)
                    {

                        case "description":
                            Search.SortColumn = " description";
                            Search.SortDirection = sortDetails.Direction;
                            break;
                    }
                }
                List<LogTimeline> logList = await Timeline.GetUserTimeline(Search);

                // The total comes from the first row's TotalRecords, so an empty list reports 0.
                // The same value serves as both the total and the filtered count.
                response = DataTablesResponse.Create(request,logList.Count()>0? logList[0].TotalRecords : logList.Count(),
                                                              logList.Count()>0? logList[0].TotalRecords : logList.Count(),
                                                              logList);
             

            }
            catch (Exception ex)
            {
               
                // On failure the client gets a JSON string holding an ERROR message instead of a
                // DataTables response.
                ExceptionLog.SaveLog(ex); return Json(JObject.FromObject(new { ERROR = ex.Message }).ToString(), JsonRequestBehavior.AllowGet);
            }
            ViewBag.name = userInfo.username;
            ViewBag.photo = userInfo.profilePhoto;
            ViewBag.userInfo = userInfo;
            return new DataTablesJsonResult( response, JsonRequestBehavior.AllowGet);
        }
    }
}
