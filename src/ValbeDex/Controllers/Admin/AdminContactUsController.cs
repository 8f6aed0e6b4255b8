/*
 * Serves the admin screen for contact-us queries. Index requires a user in session and caches the
 * status lookup list in session. It passes that list to the view along with the user's name and
 * photo. GetAllContactUsQueries turns a DataTables paging, search and sort request into a
 * ContactUsSearchModel, fetches one page through ServiceLink and reports the total from the first
 * row. ChangeQueryStatus and SaveReply each join the selected rows' ids, emails and profile ids
 * into comma-separated strings on a ContactUsReply and stamp the session user as modifier. Both
 * return the service's result string as JSON, and SaveReply also emails the reply to each address.
 */
using DataTables.AspNet.Core;
using Entity;
using Newtonsoft.Json.Linq;
using ServiceLink;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using DataTables.AspNet.Mvc5;
using Utilities.ExceptionHandler;

namespace ValbeDex.Controllers.Admin
{
    public class AdminContactUsController : Controller
    {
        // GET: AdminContactUs
        public async Task<ActionResult> Index()
        {
            List<ContactUsStatus> objListStatus = new List<ContactUsStatus>();
            
            User userInfo = new User();
            // Without a session user the page redirects to Home before any lookup is loaded.
            if (Session["UserInfo"] != null)
            {
                userInfo = (User)Session["UserInfo"];
            }
            else
            {
                return RedirectToAction("Index", "Home");
            }

            // The status list is fetched once per session and reused afterwards, so later lookup
            // changes are not seen while this key holds a value.
            if (Session["ListContactUsStatus"] == null)
            {
                objListStatus = await ServiceLink.Lookup.GetAllContactUsStatus();
                Session["ListContactUsStatus"] = objListStatus;
            }
            else
            {
                objListStatus = (List<ContactUsStatus>)Session["ListContactUsStatus"];
            }
            ViewBag.ListStatus = objListStatus;
            ViewBag.name = userInfo.username;
            ViewBag.photo = userInfo.profilePhoto;
            ViewBag.userInfo = userInfo;


            return View();
        }

        public async Task<ActionResult> GetAllContactUsQueries(IDataTablesRequest request, string searchText)
        {
            DataTablesResponse response = DataTablesResponse.Create(request, "");
            try
            {
                ContactUsSearchModel objSearch = new ContactUsSearchModel();
                // Converts the DataTables row offset to a 1-based page number, e.g. Start 20 with
                // Length 10 gives page 3.
                objSearch.PageNumber = request.Start / request.Length + 1;
                objSearch.PageSize = request.Length;
                // Default sort, kept when the client sends no sort or sorts a column the switch
                // below does not map.
                objSearch.SortColumn = "email";
                objSearch.SearchedFilterText = request.Search.Value;
                // Only the first column carrying a sort is used, so a multi-column sort from the
                // client is reduced to that one column.
                var sortDetails = request.Columns.Where(x => x.Sort != null).Select(y => new DataTableSorting() { Direction = y.Sort.Direction == DataTables.AspNet.Core.SortDirection.Ascending ? SortingDirection.Ascending : SortingDirection.Descending, Column = y.Field }).FirstOrDefault();

                if (sortDetails != null)
                {
                    
                    // Only the email column is mapped; any other column leaves the default column
                    // with no direction set.
                    switch (sortDetails.Column)
                    {
                        case "email":
                            objSearch.SortColumn = " email";
                            objSearch.SortDirection = sortDetails.Direction;
                            break;


                    }
                }


                var ContactUsList = await ServiceLink.ContactUs.GetAllContactUs(objSearch);
                // Each row carries the overall match count in TotalRecords, so the first row
                // supplies both the total and the filtered count, and an empty page reports 0.
                response = DataTablesResponse.Create(request, ContactUsList.Count() > 0 ? ContactUsList[0].TotalRecords : ContactUsList.Count(), ContactUsList.Count() > 0 ? ContactUsList[0].TotalRecords : ContactUsList.Count(), ContactUsList);
            }
            catch (Exception ex)
            {
                ExceptionLog.SaveLog(ex);
                // On failure the exception is logged and its message is returned as a JSON string
                // instead of a DataTables response.
                return Json(JObject.FromObject(new { ERROR = ex.Message }).ToString(), JsonRequestBehavior.AllowGet);
            }

            return new DataTablesJsonResult(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public async Task<JsonResult> ChangeQueryStatus(string[] id , string statusID , string[] email , string[] profileID)
        {
            string result = string.Empty;

            // Arrays become comma-separated strings, e.g. ids {4, 9} become "4,9".
            string queryID = string.Join(",", id);
            string emails = string.Join(",", email);
            string profileIDs = string.Join(",", profileID);

            ContactUsReply obj = new ContactUsReply();
            // When no user is in session, modifiedBy stays unset and the update still proceeds.
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                obj.modifiedBy = userInfo.profileID;
            }
            obj.ContactUsIDs = queryID;
            obj.Emails = emails;
            // int.Parse throws on a null or non-numeric statusID, and this happens outside the try
            // block.
            obj.StatusID = int.Parse(statusID);
            obj.ProfileID = profileIDs;
           
            try
            {
                result = await ServiceLink.ContactUs.UpdateQueryStatus(obj);
            }
            catch (Exception ex)
            {
            }

            var jsonResult = Json(new { data = result });
            // Lifts the JSON serializer's default length limit so a long result string can still
            // be serialized.
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        [HttpPost]
        public async Task<JsonResult> SaveReply(string[] id, string statusID ,string[] email , string[] profileID , string reply)
        {
            string result = string.Empty;

            string queryID = string.Join(",", id);
            string emails = string.Join(",", email);
            string profileIDs = string.Join(",", profileID);

            ContactUsReply obj = new ContactUsReply();
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                obj.modifiedBy = userInfo.profileID;
            }
            obj.ContactUsIDs = queryID;
            obj.Emails = emails;
            obj.ProfileID = profileIDs;
            obj.reply = reply;

            try
            {
                result = await ServiceLink.ContactUs.SaveReply(obj);
                // Count invokes the send method for every address, and the comparison is true only
                // when each call returns true.
                bool Sent = email.Count(e => ValbeDex.Models.Email.AsyncSendEmail(e, "order@shop.example", "Allano customer service : replied !", reply)) == email.Length;
            }
            catch (Exception ex)
            {
            }

            var jsonResult = Json(new { data = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

    }
}
