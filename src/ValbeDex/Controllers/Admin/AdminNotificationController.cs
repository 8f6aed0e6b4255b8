/*
 * Backs the admin screen for notifications. Index requires a session user and loads notification
 * types, groups and countries once per session under separate session keys. It hands these to the
 * view with the user's name and photo. GetAllNotification maps a DataTables request plus optional
 * city, country, group, type and date filters onto a NoticeSearchModel and returns one page,
 * taking the total from the first row. The remaining POST actions fetch, add or edit, delete, and
 * activate or deactivate a single notification through ServiceLink, and each returns the result
 * wrapped as JSON under data. The write actions stamp the session user's profileID as modifier.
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
    public class AdminNotificationController : Controller
    {
        // GET: AdminNotification
        public async Task<ActionResult> Index()
        {
            List<NotificationType> objListType = new List<NotificationType>();
            List<NotificationGroup> objListGroup = new List<NotificationGroup>();
            List<Country> objListCountry = new List<Country>();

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

            // Each lookup is cached under its own key, so a missing key reloads only that list.
            if (Session["ListNotificationType"] == null)
            {
                objListType = await ServiceLink.Lookup.GetAllNotificationType();
                Session["ListNotificationType"] = objListType;
            }
            else
            {
                objListType = (List<NotificationType>)Session["ListNotificationType"];
            }

            if (Session["ListNotificationGroup"] == null)
            {
                objListGroup = await ServiceLink.Lookup.GetAllNoitificationGroups();
                Session["ListNotificationGroup"] = objListGroup;
            }
            else
            {
                objListGroup = (List<NotificationGroup>)Session["ListNotificationGroup"];
            }
            if (Session["ListCountries"] == null)
            {
                objListCountry = await ServiceLink.Lookup.GetCountries();
                Session["ListCountries"] = objListCountry;
            }
            else
            {
                // The cast requires that whatever is stored under ListCountries is a
                // List<Country>.
                objListCountry = (List<Country>)Session["ListCountries"];
            }
            ViewBag.ListNotificationType = objListType;
            ViewBag.ListGroup = objListGroup;
            ViewBag.ListCountry = objListCountry;
            ViewBag.name = userInfo.username;
            ViewBag.photo = userInfo.profilePhoto;
            ViewBag.userInfo = userInfo;

                 
            return View();
        }

        public async Task<ActionResult> GetAllNotification(IDataTablesRequest request, string searchText , string cityID, string countryID, string groupID , string typeID, DateTime? noticeDate)
        {

            DataTablesResponse response = DataTablesResponse.Create(request, "");
            try
            {
                NoticeSearchModel objSearch = new NoticeSearchModel();
                // Converts the row offset to a 1-based page, e.g. Start 0 with Length 25 gives
                // page 1.
                objSearch.PageNumber = request.Start / request.Length + 1;
                objSearch.PageSize = request.Length;
                objSearch.SortColumn = "title";
                objSearch.SearchedFilterText = request.Search.Value;
                // Null or empty filters become 0. Non-numeric text makes int.Parse throw, and the
                // catch below logs it and returns it as an error.
                objSearch.cityID = string.IsNullOrEmpty(cityID) ? 0 : int.Parse(cityID);
                objSearch.countryID = string.IsNullOrEmpty(countryID) ? 0 : int.Parse(countryID);
                objSearch.groupID = string.IsNullOrEmpty(groupID) ? 0 : int.Parse(groupID);
                objSearch.typeID = string.IsNullOrEmpty(typeID) ? 0 : int.Parse(typeID);
                // A null date stays null, so no date value is set on the search model.
                objSearch.noticeDate = noticeDate ?? (DateTime?)null;
                var sortDetails = request.Columns.Where(x => x.Sort != null).Select(y => new DataTableSorting() { Direction = y.Sort.Direction == DataTables.AspNet.Core.SortDirection.Ascending ? SortingDirection.Ascending : SortingDirection.Descending, Column = y.Field }).FirstOrDefault();

                if (sortDetails != null)
                {
                    // Only title is mapped, to the qualified noti.title column; other columns keep
                    // the default title sort with no direction set.
                    switch (sortDetails.Column)
                    {
                        case "title":
                            objSearch.SortColumn = " noti.title";
                            objSearch.SortDirection = sortDetails.Direction;
                            break;

                    }
                }


                var NoteList = await ServiceLink.Notification.GetAllNotification(objSearch);
                // The first row's TotalRecords serves as both the total and the filtered count,
                // and an empty page reports 0.
                response = DataTablesResponse.Create(request, NoteList.Count() > 0 ? NoteList[0].TotalRecords : NoteList.Count(), NoteList.Count() > 0 ? NoteList[0].TotalRecords : NoteList.Count(), NoteList);
            }
            catch (Exception ex)
            {
                ExceptionLog.SaveLog(ex);
                return Json(JObject.FromObject(new { ERROR = ex.Message }).ToString(), JsonRequestBehavior.AllowGet);
            }

            return new DataTablesJsonResult(response, JsonRequestBehavior.AllowGet);
        }


        [HttpPost]
        public async Task<JsonResult> GetNoticeficationByID(string id)
        {
            // The id is parsed before the try block, so a missing or non-numeric id throws out of
            // the action instead of producing JSON.
            int ID = int.Parse(id);
            Notification obj = new Notification();
            try
            {
                // If the call throws, the empty Notification created above is returned instead.
                obj = await ServiceLink.Notification.GetAdminNotifications(ID);
            }
            catch (Exception ex)
            {
            }

            var jsonResult = Json(new { data = obj});
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        [HttpPost]
        public async Task<JsonResult> AddNewNotice(Notification obj)
        {
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                // When a user is in session, this overwrites any modifiedBy value that arrived
                // with the posted form.
                obj.modifiedBy = userInfo.profileID;
            }

            string result = string.Empty;

            try
            {
                result = await ServiceLink.Notification.AddEditNotification(obj);
            }
            catch (Exception ex)
            {
            }

            var jsonResult = Json(new { data = result});
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        [HttpPost]
        public async Task<JsonResult> DeleteNotice(string id)
        {
            string result = string.Empty;
            int NoticeID = int.Parse(id);
            // Only the id and modifier are set, and every other field of the Notification keeps
            // its default.
            Notification obj = new Notification();
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                obj.modifiedBy = userInfo.profileID;
            }
            obj.notificationID = NoticeID;
            try
            {
                result = await ServiceLink.Notification.DeleteAdminNotice(obj);
            }
            catch (Exception ex)
            {
            }

            var jsonResult = Json(new { data = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        [HttpPost]
        public async Task<JsonResult> MarkActiveNotice(string id, bool isActive)
        {
            string result = string.Empty;
            int ID = int.Parse(id);
            Notification obj = new Notification();
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                obj.modifiedBy = userInfo.profileID;
            }
            obj.notificationID = ID;
            // isActive is passed through as sent, so the same action both activates and
            // deactivates a notice.
            obj.isActive = isActive;

            try
            {
                result = await ServiceLink.Notification.MarkNoitceActive(obj);
            }
            catch (Exception ex)
            {
            }

            var jsonResult = Json(new { data = result});
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }


    }
}
