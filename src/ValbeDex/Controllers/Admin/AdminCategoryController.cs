/*
 * Serves the admin category screens. Index renders the page only when the session holds a
 * "UserInfo" user and otherwise redirects home. GetAllCategories turns a DataTables paging,
 * sorting and search request into a CategorySearchModel, fetches one page through
 * ServiceLink.Category and returns it in DataTables JSON form. The POST actions fetch, add or
 * edit, delete, or toggle a category, stamp the session user's profileID as creator or modifier
 * when one is present, and wrap the service reply as retVal. The three write actions clear the
 * session's "ListCategoryInfo" entry after the service call returns.
 */
using DataTables.AspNet.Core;
using DataTables.AspNet.Mvc5;
using Entity;
using Newtonsoft.Json.Linq;
using ServiceLink;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ValbeDex.Controllers.Admin
{
    public class AdminCategoryController : Controller
    {
        // GET: /AdminCategory
        public ActionResult Index()
        {
            User userInfo = new User();
            // The session's "UserInfo" entry is the only login check; without it no view is
            // rendered.
            if (Session["UserInfo"] != null)
            {
                userInfo = (User)Session["UserInfo"];
            }
            else
            {
                return RedirectToAction("Index", "Home"); //Authorize
            }
            ViewBag.name = userInfo.username;
            ViewBag.photo = userInfo.profilePhoto;
            ViewBag.userInfo = userInfo;
            return View();
        }

        public async Task<ActionResult> GetAllCategories(IDataTablesRequest request, string searchText)
        {
            var response = DataTablesResponse.Create(request, "");
            try
            {
                CategorySearchModel categorySearch = new CategorySearchModel();
                // DataTables sends a row offset, so the page is worked out from it: Start 20 and
                // Length 10 give 20/10+1 = 3. A Length of 0 throws here and ends in the error
                // reply below.
                categorySearch.PageNumber = request.Start / request.Length + 1;
                categorySearch.PageSize = request.Length;
                // Used when no column carries a sort; SortDirection then keeps its default.
                categorySearch.SortColumn = "name";
                categorySearch.SearchedFilterText = request.Search.Value;

                // SingleOrDefault gives null when no column is sorted and throws when more than
                // one is, which the catch turns into the error reply.
                var sortDetails = request.Columns.Where(x => x.Sort != null).Select(y => new DataTableSorting
                {
                    Direction = y.Sort.Direction == SortDirection.Ascending ? SortingDirection.Ascending : SortingDirection.Descending,
                    Column = y.Field
                }).SingleOrDefault();
                if (sortDetails != null)
                {
                    // Any other field name keeps the default "name" sort.
                    switch (sortDetails.Column)
                    {
                        case "name":
                            categorySearch.SortColumn = " name";
                            categorySearch.SortDirection = sortDetails.Direction;
                            break;
                        case "description":
                            categorySearch.SortColumn = " description";
                            categorySearch.SortDirection = sortDetails.Direction;
                            break;
                        case "isActive":
                            categorySearch.SortColumn = " isActive";
                            categorySearch.SortDirection = sortDetails.Direction;
                            break;
                    }
                }

                List<Entity.Category> categoryList = await ServiceLink.Category.GetAllCategories(categorySearch);
                // Each returned row carries the full match count, so the first row's TotalRecords
                // is used for both totals; an empty page reports 0.
                response = DataTablesResponse.Create(request, categoryList.Count() > 0 ? categoryList[0].TotalRecords : categoryList.Count(), categoryList.Count() > 0 ? categoryList[0].TotalRecords : categoryList.Count(), categoryList);
            }
            catch(System.Exception ex)
            {
                Utilities.ExceptionHandler.ExceptionLog.SaveLog(ex);
                // The message object is serialized to a string and then passed to Json, so the
                // client receives a JSON string and not an object.
                return Json(JObject.FromObject(new { ERROR = ex.Message }).ToString(), JsonRequestBehavior.AllowGet);
            }

            return new DataTablesJsonResult(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public async Task<JsonResult> GetCategory(string id)
        {
            // The parse runs before the try, so an id that is not an integer throws out of the
            // action.
            int CategoryID = int.Parse(id);
            Entity.Category result = new Entity.Category();
            try
            {
                // If the service throws, the error is dropped and an empty Category is returned.
                result = await ServiceLink.Category.GetCategoryByID(CategoryID);
            }
            catch (System.Exception)
            {
            }
            var jsonResult = Json(new { retVal = result });
            // Raises the serializer's length limit so that large payloads can still be returned.
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        [HttpPost]
        public async Task<JsonResult> AddNewCategory(Entity.Category obj)
        {
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                // createdBy is set only when a session user exists; otherwise it keeps whatever
                // the model binder supplied.
                obj.createdBy = userInfo.profileID;
            }
            string result = string.Empty;
            try
            {
                result = await ServiceLink.Category.AddEditCategory(obj);
                // Skipped when the service throws, because it comes after the await; retVal is
                // then the empty string.
                Session["ListCategoryInfo"] = null;
            }
            catch (System.Exception)
            {
            }
            var jsonResult = Json(new { retVal = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        [HttpPost]
        public async Task<JsonResult> DeleteCategory(string id)
        {
            string result = string.Empty;
            int CategoryID = int.Parse(id);
            Entity.Category objCategory = new Entity.Category();
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                // The delete request carries only the id and, when a user is logged in, the
                // modifier.
                objCategory.modifiedBy = userInfo.profileID;
            }
            objCategory.categoryID = CategoryID;
            try
            {
                result = await ServiceLink.Category.DeleteCategory(objCategory);
                Session["ListCategoryInfo"] = null;
            }
            catch (System.Exception)
            {
            }
            var jsonResult = Json(new { retVal = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        [HttpPost]
        public async Task<JsonResult> MarkActiveCategory(string id, bool isActive)
        {
            string result = string.Empty;
            int CategoryID = int.Parse(id);
            Entity.Category objCategory = new Entity.Category();
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                objCategory.modifiedBy = userInfo.profileID;
            }
            objCategory.categoryID = CategoryID;
            // The flag is passed through as given, so the same action both activates and
            // deactivates.
            objCategory.isActive = isActive;
            try
            {
                result = await ServiceLink.Category.MarkCategoryActive(objCategory);
                Session["ListCategoryInfo"] = null;
            }
            catch (System.Exception)
            {
            }
            var jsonResult = Json(new { retVal = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }
    }
}
