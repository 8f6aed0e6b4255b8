/*
 * Serves the admin sub-category page and the AJAX endpoints it calls to list, read, add, delete
 * and toggle sub-categories through ServiceLink.SubCategory. Index fills ViewBag with the session
 * user and a category list. That list is loaded once through Lookup.GetAllCategories and then
 * reused from the "ListCategoryInfo" session entry. GetAllSubCategories maps a DataTables request
 * onto a SubCategorySearchModel and returns one page plus totals. The write actions take the
 * editor's profileID from the "UserInfo" session entry when present. They clear
 * "ListSubCategoryInfo" in session after a service call that does not throw.
 */
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Collections.Generic;
using Entity;
using ServiceLink;
using System.Linq;
using DataTables.AspNet.Mvc5;
using DataTables.AspNet.Core;
using Utilities.ExceptionHandler;
using Newtonsoft.Json.Linq;
using System.Web.Script.Serialization;

namespace ValbeDex.Controllers.Admin
{
    public class AdminSubCategoryController : Controller
    {
        // GET: AdminSubCategory
        public async Task<ActionResult> Index()
        {
            List<Category> objListCategory = new List<Category>();
            User userInfo = new User();

            JavaScriptSerializer serializer = new JavaScriptSerializer();

            // There is no redirect here. Without a session user, the view gets the empty User's
            // fields.
            if (Session["UserInfo"] != null)
            {
                userInfo = (User)Session["UserInfo"];
            }
            // Categories are fetched once per session and then read back from it. Nothing in this
            // controller clears "ListCategoryInfo", so later category changes are not picked up by
            // this session.
            if (Session["ListCategoryInfo"] == null)
            {
                objListCategory = await Lookup.GetAllCategories();
                Session["ListCategoryInfo"] = objListCategory;
            }
            else
            {
                objListCategory = (List<Category>)Session["ListCategoryInfo"];
            }
            
            ViewBag.ListCategory = objListCategory;
            ViewBag.name = userInfo.username;
            ViewBag.photo = userInfo.profilePhoto;
            ViewBag.userInfo = userInfo;
            return View();
        }
        public async Task<ActionResult> GetAllSubCategories(IDataTablesRequest request, string searchText)
        {
            var response = DataTablesResponse.Create(request, "");
            try
            {
                var subCategorySearch = new SubCategorySearchModel();
                // This converts the DataTables row offset to a 1-based page: Start 30 with Length
                // 15 gives page 3.
                subCategorySearch.PageNumber = (request.Start / request.Length) + 1;
                subCategorySearch.PageSize = request.Length;
                // This is the sort used when no sort column arrives or the column is not one of
                // the three handled below.
                subCategorySearch.SortColumn = "name";
                subCategorySearch.SearchedFilterText = request.Search.Value;

                // At most one sorted column is accepted. With more than one, SingleOrDefault
                // throws and the catch returns the error JSON.
                var sortDetails = request.Columns.Where(x => x.Sort != null)
                    .Select(y => new DataTableSorting
                    {
                        Direction = y.Sort.Direction == DataTables.AspNet.Core.SortDirection.Ascending ? SortingDirection.Ascending : SortingDirection.Descending,
                        Column = y.Field
                    }).SingleOrDefault();

                if (sortDetails != null)
                {
                    switch (sortDetails.Column)
                    {
                        case "name":
                            subCategorySearch.SortColumn = " name";
                            subCategorySearch.SortDirection = sortDetails.Direction;
                            break;
                        case "description":
                            subCategorySearch.SortColumn = " description";
                            subCategorySearch.SortDirection = sortDetails.Direction;
                            break;
                        case "isActive":
                            subCategorySearch.SortColumn = " isActive";
                            subCategorySearch.SortDirection = sortDetails.Direction;
                            break;
                    }
                }
                var subCategoryList = await ServiceLink.SubCategory.GetAllSubCategories(subCategorySearch);
                // Totals come from the first row's TotalRecords, because every row carries the
                // full match count. An empty result reports 0 for both counts.
                response = DataTablesResponse.Create(request, subCategoryList.Count() > 0 ? subCategoryList[0].TotalRecords : subCategoryList.Count(), subCategoryList.Count() > 0 ? subCategoryList[0].TotalRecords : subCategoryList.Count(), subCategoryList);
            }
            catch (Exception ex)
            {
                ExceptionLog.SaveLog(ex);
                // The payload is serialized twice, so the client sees a JSON string holding Status
                // and Message.
                return Json(JObject.FromObject(new { Status = "ERROR", ex.Message }).ToString(), JsonRequestBehavior.AllowGet);
            }
            return new DataTablesJsonResult(response, JsonRequestBehavior.AllowGet);
        }
        [HttpPost]
        public async Task<JsonResult> GetSubCategory(string id)
        {
            // A non-numeric id throws here, before the try, so no JSON is returned.
            int SubCategoryID = int.Parse(id);
            Entity.SubCategory obj = new Entity.SubCategory();
            try
            {
                // If the service throws, obj remains the freshly built empty SubCategory, and that
                // is what the client receives.
                obj = await ServiceLink.SubCategory.GetSubCategoryByID(SubCategoryID);
            }
            catch (Exception)
            {

            }
            var jsonData = Json(new { data = obj });
            jsonData.MaxJsonLength = int.MaxValue;
            return jsonData;
        }
        [HttpPost]
        public async Task<JsonResult> AddNewSubCategory(Entity.SubCategory obj)
        {
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                // createdBy is overwritten only when a session user exists. Otherwise it keeps
                // whatever model binding supplied from the request.
                obj.createdBy = userInfo.profileID;
            }
            string result = string.Empty;

            try
            {
                result = await ServiceLink.SubCategory.AddEditSubCategory(obj);
                // This line is reached only when the save returned without throwing. If the save
                // fails, the session entry stays.
                Session["ListSubCategoryInfo"] = null;
            }
            catch (Exception)
            {

            }
            var jsonData = Json(new { data = result });
            jsonData.MaxJsonLength = int.MaxValue;
            return jsonData;
        }
        [HttpPost]
        public async Task<JsonResult> DeleteSubCategory(string id)
        {
            string result = string.Empty;
            int SubCategoryID = int.Parse(id);
            // Only subCategoryID and modifiedBy are filled in, so the delete call receives no
            // other fields.
            Entity.SubCategory obj = new Entity.SubCategory();
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                obj.modifiedBy = userInfo.profileID;
            }
            obj.subCategoryID = SubCategoryID;

            try
            {
                result = await ServiceLink.SubCategory.DeleteSubCategory(obj);
                Session["ListSubCategoryInfo"] = null;
            }
            catch (Exception)
            {

            }
            var jsonData = Json(new { data = result });
            jsonData.MaxJsonLength = int.MaxValue;
            return jsonData;
        }
        [HttpPost]
        public async Task<JsonResult> MarkActiveSubCategory(string id, Boolean isActive)
        {
            string result = string.Empty;
            int SubCategoryID = int.Parse(id);
            Entity.SubCategory obj = new Entity.SubCategory();
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                obj.modifiedBy = userInfo.profileID;
            }
            obj.subCategoryID = SubCategoryID;
            // The requested flag comes straight from the caller, so this one action both activates
            // and deactivates.
            obj.isActive = isActive;

            try
            {
                result = await ServiceLink.SubCategory.MarkSubCategoryActive(obj);
                Session["ListSubCategoryInfo"] = null;
            }
            catch (Exception)
            {

            }
            var jsonData = Json(new { data = result });
            // This raises the serializer's default length cap so large results are not rejected.
            jsonData.MaxJsonLength = int.MaxValue;
            return jsonData;
        }
    }
}
