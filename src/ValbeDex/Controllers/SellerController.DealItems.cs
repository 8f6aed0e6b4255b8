/*
 * Serves the seller's deal and meal screens: a DataTables listing of the signed-in seller's deals,
 * a lookup of a seller's meals, the add/edit meal page and a post that saves a deal. The listing,
 * page and save read the signed-in client from Session["ClientInfo"] and send the visitor to Home
 * when it is absent. The client's profileID scopes the deal search, fills the page's seller fields
 * and is stamped on every saved deal. Data comes from ServiceLink, and the meal page keeps its
 * lookup lists in session so they are fetched once per session.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using Entity;
using System.Threading.Tasks;
using Utilities.ExceptionHandler;
using Newtonsoft.Json.Linq;
using System.IO;
using ValbeDex.Helpers.Filters;
using DataTables.AspNet.Mvc5;
using DataTables.AspNet.Core;
using System.Linq;

namespace ValbeDex.Controllers
{
    [ExcludeFilter(typeof(LoginFilterAttribute))]
    public partial class SellerController : BaseController
    {

        public async Task<ActionResult> GetDealItems(IDataTablesRequest request)
        {
            var response = DataTablesResponse.Create(request, "");
            Client userSessionObject = (Client)Session["ClientInfo"];

            if (userSessionObject == null)
                return RedirectToAction("index", "Home");


            int profileID = userSessionObject.profileID;

            try
            {
                var DealSearch = new MealSearchModel();

                // Converts the DataTables row offset to a 1-based page number; for example, Start
                // 20 with Length 10 gives page 3.
                DealSearch.PageNumber = request.Start / request.Length + 1;
                DealSearch.PageSize = request.Length;

                // Default sort, which stays in force when no column is sorted or the sorted column
                // is not one of the three handled below.
                DealSearch.SortColumn = "title";
                DealSearch.sellerID = profileID;
                DealSearch.SearchedFilterText = request.Search.Value;


                // Sorting
                var sortDetails = request.Columns.Where(x => x.Sort != null)
                .Select(y => new DataTableSorting()
                {
                    Direction = y.Sort.Direction == DataTables.AspNet.Core.SortDirection.Ascending ? SortingDirection.Ascending : SortingDirection.Descending,
                    Column = y.Field
                }).FirstOrDefault();


                // Only the first column that carries a sort is used. Known fields are mapped to
                // sort column names, which keep their leading space, and their direction is
                // copied. Any other field keeps the default column and direction.
                if (sortDetails != null)
                {
                    switch (sortDetails.Column)
                    {
                        case "title":
                            DealSearch.SortColumn = " title";
                            DealSearch.SortDirection = sortDetails.Direction;
                            break;

                        case "description":
                            DealSearch.SortColumn = " description";
                            DealSearch.SortDirection = sortDetails.Direction;
                            break;

                        case "isActive":
                            DealSearch.SortColumn = " isActive";
                            DealSearch.SortDirection = sortDetails.Direction;
                            break;
                    }
                }


                var DealList = await ServiceLink.Deal.GetAllSellerDeals(DealSearch);

                // Each returned row carries the overall match count in TotalRecords, so the first
                // row supplies both the total and the filtered count. An empty page reports 0 for
                // both.
                response = DataTablesResponse.Create(request,
                     DealList.Count() > 0 ? DealList[0].TotalRecords : DealList.Count(),
                     DealList.Count() > 0 ? DealList[0].TotalRecords : DealList.Count()
                    , DealList);
            }
            catch (Exception ex)
            {
                ExceptionLog.SaveLog(ex);
                // On failure the client gets a JSON string holding an ERROR message instead of a
                // DataTables payload. The exception is logged first.
                return Json(JObject.FromObject(new { ERROR = ex.Message }).ToString(), JsonRequestBehavior.AllowGet);
            }

            return new DataTablesJsonResult(response, JsonRequestBehavior.AllowGet);
        }

        public async Task<List<Meal>> GetSellerMealItems(string id)
        {

            // Parsed outside the try, so a non-numeric id throws out of the action. Service
            // failures below are swallowed and yield an empty list.
            int sellerID = int.Parse(id);

            var obj = new List<Meal>();

            try
            {

                obj = await ServiceLink.Deal.GetSellerMeal(sellerID);

            }
            catch (Exception)
            {
            }
            return obj;
        }

        public async Task<ActionResult> AddEditMeal(int? id)
        {
            Client ClientInfo = new Client();
            if (Session["ClientInfo"] != null)
                ClientInfo = (Client)Session["ClientInfo"];
            else
                return RedirectToAction("Index", "Home");


            int MealID = 0;
            int sellerID = 0;

            var objMeal = new Meal();
            var objCategory = new List<Category>();
            var objSubCategory = new List<SubCategory>();
            var objMealType = new List<MealType>();

            string FolderID = string.Empty;

            sellerID = ClientInfo.profileID;


            FolderID = ((string)Session["FolderID"]);
            try
            {

                // Category, meal type and sub-category lists are each fetched once and then reused
                // from session for later visits in the same session.
                if (Session["ListCategoryInfo"] == null)
                {
                    //Get List of Categories
                    objCategory = await ServiceLink.Lookup.GetAllCategories();

                    //Save in Session
                    Session["ListCategoryInfo"] = objCategory;
                }
                else
                    objCategory = ((List<Category>)Session["ListCategoryInfo"]);


                if (Session["ListMealType"] == null)
                {
                    objMealType = await ServiceLink.Lookup.GetAllMealTypes();

                    Session["ListMealType"] = objMealType;
                }
                else
                    objMealType = ((List<MealType>)Session["ListMealType"]);


                if (Session["ListSubCategoryInfo"] == null)
                {

                    //Get List of SubCategories
                    objSubCategory = await ServiceLink.Lookup.GetAllSubCategories();

                    //Save in Session
                    Session["ListSubCategoryInfo"] = objSubCategory;
                }
                else
                    objSubCategory = ((List<SubCategory>)Session["ListSubCategoryInfo"]);


                // A null or zero id leaves MealID at 0; any other value is passed on to the view.
                if (id != null && id != 0)
                {
                    MealID = Convert.ToInt32(id);
                }

                // Unboxing throws if regID is missing from session. The empty catch then lets the
                // view render with only the ViewBag entries set before this point.
                int regID = (int)Session["regID"];
                ViewBag.regID = regID;


                ViewBag.ListSubCategories = objSubCategory;
                ViewBag.ListCategories = objCategory;
                ViewBag.ListMealType = objMealType;

                ViewData["mealID"] = MealID;
                ViewData["folderID"] = FolderID;
                ViewData["sellerID"] = sellerID;

                ViewBag.name = ClientInfo.username;
                ViewBag.photo = ClientInfo.profilePhoto;
                ViewBag.ClientInfo = ClientInfo;

                ViewBag.regID = regID;

                ViewBag.profileID = ClientInfo.profileID;

                ViewBag.username = ClientInfo.username;



            }
            catch (Exception)
            {
            }
            // The model is always a new Meal; the meal, folder and seller ids reach the view
            // through ViewData.
            return View(objMeal);
        }

        /// <summary>
        /// Input validation is off, so posted fields may contain markup.
        /// </summary>
        [HttpPost]
        [ValidateInput(enableValidation: false)]
        public async Task<string> Create(Deal obj)
        {
            string result = string.Empty;

            string adminName = string.Empty;
            string mealImage = string.Empty;

            Client ClientInfo = (Client)Session["ClientInfo"];

            // An empty string is returned when there is no session, or when an existing dealID
            // belongs to another profile. The ownership check costs an extra service call for
            // edits only.
            if (ClientInfo == null || (obj.dealID > 0 && (await ServiceLink.Deal.GetDealByID(obj.dealID.Value)).profileID != ClientInfo.profileID))
            {
                return result;
            }
            // The posted owner and modifier are overwritten with the session's profileID, so a
            // client cannot save a deal under another profile.
            obj.modifiedBy = ClientInfo.profileID;
            obj.profileID = ClientInfo.profileID;
            adminName = ClientInfo.username;


            try
            {
                result = await ServiceLink.Deal.AddEditDeal(obj, adminName);

                if (result == "1")
                    return result;

            }
            catch (Exception)
            {
                // A failed save returns the empty string; otherwise the service's result string is
                // passed back unchanged.
                return result;
            }

            return result;
        }
    }
}
