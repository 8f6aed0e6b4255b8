/*
 * Serves the admin pages for deals: listing them in a DataTables grid, loading one deal or its
 * items, deleting, toggling active, creating or editing, and uploading deal photos. Most actions
 * need the logged-in User kept in Session["UserInfo"], and the seller list is cached in
 * Session["ListSellerInfo"], which Index, GetSellerFolder and GetSellerName read or refresh. The
 * Create GET action stores the chosen seller's folder in Session["SelFolderID"], and SaveDealPhoto
 * then writes into that folder, so Create must run first in the same session. Service calls go
 * through ServiceLink.Deal and Lookup, and most failures become empty results instead of errors.
 */
using DataTables.AspNet.Mvc5;
using DataTables.AspNet.Core;
using Meal = Entity.Meal;
using Entity;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ServiceLink;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Threading.Tasks;
using System.Web;
using System.Data.SqlClient;
using System.Data.Sql;
using System.Web.Mvc;
using System.IO;
using System.Web.Script.Serialization;
using ValbeDex.Common;
using ValbeDex.Controllers.Common;
using Utilities;
using Utilities.Cryptography;
using Utilities.ExceptionHandler;
using Utilities.Paging;

namespace ValbeDex.Controllers.Admin
{
    public class AdminDealController : Controller
    {
        #region >>>>>>>>>>>>>>>>>>>> Action Methods

        #region Index
        /// <summary>
        /// Without a session user this redirects to Home. The seller list comes from the session
        /// cache and is fetched only when the cache is empty.
        /// </summary>
        public async Task<ActionResult> Index()
        {
            List<Entity.Seller> objListSeller = new List<Entity.Seller>();
            JavaScriptSerializer serilizer = new JavaScriptSerializer();
            User userInfo = new User();
            if (Session["UserInfo"] != null)
            {
                userInfo = (User)Session["UserInfo"];
            }
            else
            {
                return RedirectToAction("Index", "Home");
            }

            if (Session["ListSellerInfo"] == null)
            {
                objListSeller = await Lookup.GetAllSellers();
                Session["ListSellerInfo"] = objListSeller;
            }
            else
            {
                objListSeller = (List<Entity.Seller>)Session["ListSellerInfo"];
            }


            // Each dropdown entry gets the seller's display title as both id and text, and its
            // profileID as value, serialized to a JSON string for the view.
            ViewBag.ListSeller = serilizer.Serialize(new SelectList(objListSeller, "profileID", "displayTitle").Select(r => new { id = r.Text, text = r.Text, value = r.Value }));
            ViewBag.name = userInfo.username;
            ViewBag.photo = userInfo.profilePhoto;
            ViewBag.userInfo = userInfo;
            return PartialView();
        }
        #endregion

        #region GetAll
        /// <summary>
        /// Translates a DataTables request into a DealSearchModel, asks the deal service for one
        /// page, and wraps the rows in a DataTables response.
        /// </summary>
        public async Task<ActionResult> GetAllDealItems(IDataTablesRequest request, string searchText, string seller)
        {

            DataTablesResponse response = DataTablesResponse.Create(request, "");
            try
            {
                Entity.DealSearchModel DealSearch = new Entity.DealSearchModel();
                // Turns DataTables' row offset into a 1-based page: Start 20 with Length 10 gives
                // page 20/10+1 = 3. A Length of 0 throws on the division, and the catch below
                // returns the error JSON.
                DealSearch.PageNumber = (request.Start / request.Length) + 1;
                DealSearch.PageSize = request.Length;
                DealSearch.SortColumn = "title";
                // An empty seller means sellerID 0. A value that is not numeric makes Int32.Parse
                // throw, which ends in the catch.
                DealSearch.sellerID = string.IsNullOrEmpty(seller) ? 0 : Int32.Parse(seller);
                DealSearch.title = seller;
                DealSearch.SearchedFilterText = request.Search.Value;
                // Takes the one column the grid marks as sorted. If more than one is marked,
                // SingleOrDefault throws and the request ends in the error JSON.
                var sortDetails = request.Columns.Where(x => x.Sort != null).Select(y => new DataTableSorting { Direction = y.Sort.Direction == DataTables.AspNet.Core.SortDirection.Ascending ? SortingDirection.Ascending : SortingDirection.Descending, Column = y.Field }).SingleOrDefault();

                if (sortDetails != null)
                {
                    // Determin what column to sort by
                    var columnName = sortDetails.Column;
                    // Only these three fields change the sort. Any other column keeps the default
                    // "title" and leaves SortDirection at its default. The mapped names keep their
                    // leading space when passed to the service.
                    switch (columnName)
                    {
                        case "title":
                            DealSearch.SortColumn = " title";
                            DealSearch.SortDirection = sortDetails.Direction; break;
                        case "description":
                            DealSearch.SortColumn = " description";
                            DealSearch.SortDirection = sortDetails.Direction; break;
                        case "isActive":
                            DealSearch.SortColumn = " isActive";
                            DealSearch.SortDirection = sortDetails.Direction; break;
                    }
                }

                List<Entity.Deal> DealList = await ServiceLink.Deal.GetAllDeals(DealSearch);
                // The service puts the overall count on every row, so the first row's TotalRecords
                // is used as both the total and the filtered count. An empty page reports 0 for
                // both.
                response = DataTablesResponse.Create(request, DealList.Count() > 0 ? DealList[0].TotalRecords : DealList.Count(), DealList.Count() > 0 ? DealList[0].TotalRecords : DealList.Count(), DealList);
            }
            catch (Exception e)
            {
                ExceptionLog.SaveLog(e);
                // On failure the grid gets a plain JSON string with an ERROR property holding the
                // exception message, not a DataTables response.
                return Json(Convert.ToString(JObject.FromObject(new { ERROR = e.Message })), JsonRequestBehavior.AllowGet);

            }
            return new DataTablesJsonResult(response, JsonRequestBehavior.AllowGet);

        }
        #endregion

        #region  Get Deal Item
        /// <summary>
        /// Returns one deal wrapped as { obj }. The id is parsed outside the try, so a non-numeric
        /// id throws, while a service failure yields an empty Deal.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetDeal(string id)
        {
            int DealID = Int32.Parse(id);
            Entity.Deal Deal = new Entity.Deal();
            try
            {
                Deal = await ServiceLink.Deal.GetDealByID(DealID);
            }
            catch (Exception)
            {
            }
            JsonResult result = Json(new { obj = Deal });
            // Raises the serializer limit so large deal payloads do not fail serialization.
            result.MaxJsonLength = int.MaxValue;
            return result;
        }
        #endregion

        #region Get Deal Item by ID
        /// <summary>
        /// Same pattern as GetDeal, but for the deal's item list. It returns an empty list when the
        /// service call fails.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetDealItemByID(string id)
        {
            int DealID = Int32.Parse(id);
            List<Entity.DealItem> DealItems = new List<Entity.DealItem>();
            try
            {
                DealItems = await ServiceLink.Deal.GetDealItemByID(DealID);
            }
            catch (Exception)
            {
            }
            JsonResult result = Json(new { obj = DealItems });
            result.MaxJsonLength = int.MaxValue;
            return result;
        }
        #endregion


        #region Get Seller Meal Item
        /// <summary>
        /// Also used by the Create GET action. It returns an empty meal list if the service call
        /// throws, so the view always gets a list.
        /// </summary>
        public async Task<List<Entity.Meal>> GetSellerMealItems(string id)
        {
            int sellerID = Int32.Parse(id);
            List<Meal> sellerMeal = new List<Meal>();
            try
            {
                sellerMeal = await ServiceLink.Deal.GetSellerMeal(sellerID);
            }
            catch (Exception e)
            {
            }
            return sellerMeal;
        }
        #endregion




        #region Delete
        /// <summary>
        /// Sends a Deal that carries only dealID and, when a session user exists, modifiedBy.
        /// Without a session user, modifiedBy keeps its default. The client gets the service's
        /// result string, or an empty string if the call threw.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> DeleteDeal(string id)
        {
            string result = string.Empty;
            int DealID = Int32.Parse(id);
            Entity.Deal obj = new Entity.Deal();
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                obj.modifiedBy = userInfo.profileID;
            }
            obj.dealID = DealID;
            try
            {
                result = await ServiceLink.Deal.DeleteDeal(obj);
            }
            catch (Exception e)
            {
            }
            JsonResult jsonResult = Json(new { obj = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }
        #endregion

        #region "Mark Active"
        /// <summary>
        /// Builds the same minimal Deal as DeleteDeal plus the requested isActive flag and returns
        /// the service's string result as { obj }. A failed call returns an empty string.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> MarkActiveDeal(string id, bool isActive)
        {
            string result = string.Empty;
            int DealID = Int32.Parse(id);
            Entity.Deal obj = new Entity.Deal();
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                obj.modifiedBy = userInfo.profileID;
            }
            obj.dealID = DealID;
            obj.isActive = isActive;
            try
            {
                result = await ServiceLink.Deal.MarkDealActive(obj);
            }
            catch (Exception e)
            {
            }
            JsonResult jsonResult = Json(new { obj = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }
        #endregion

        /// <summary>
        /// id is a seller profile and TypeId a deal. Null or 0 for id skips all seller lookups,
        /// leaving the name and folder empty and sellerID 0. Null or 0 for TypeId leaves dealID 0.
        /// </summary>
        public async Task<ActionResult> Create(int? id, int? TypeId)
        {
            int? DealID = 0;
            int? SellerID = 0;
            string fullName = string.Empty;
            string folderID = string.Empty;

            User userInfo = new User();
            if (Session["UserInfo"] != null)
            {
                userInfo = (User)Session["UserInfo"];
            }
            else
            {
                return RedirectToAction("Index", "Home");
            }

            Profile objProfile = new Profile();
            List<Meal> sellerMeal = new List<Meal>();

            if (id != 0 && id != null)
            {
                fullName = await GetSellerName(id);
                folderID = await GetSellerFolder(id);
                SellerID = id;
                // The seller id goes back through string form because GetSellerMealItems parses a
                // string.
                sellerMeal = await GetSellerMealItems(SellerID.ToString());
            }

            try
            {
                if (TypeId != 0 && TypeId != null)
                {
                    DealID = TypeId;
                }
                ViewData["sellerMealItems"] = sellerMeal;
                ViewData["displayName"] = fullName;
                ViewData["sellerID"] = SellerID;
                ViewData["dealID"] = DealID;
                ViewData["folderID"] = folderID;
                // This session value is what SaveDealPhoto later uses as its target folder. It is
                // overwritten on every visit, even with an empty string when no seller was given.
                Session["SelFolderID"] = folderID;

                ViewBag.name = userInfo.username;
                ViewBag.photo = userInfo.profilePhoto;
                ViewBag.userInfo = userInfo;
            }
            catch (Exception e)
            {
            }
            return View();
        }

        /// <summary>
        /// ValidateInput(false) lets deal fields containing HTML markup through ASP.NET request
        /// validation. modifiedBy and an admin name of "first last" come from the session user when
        /// one exists.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public async Task<string> Create(Entity.Deal obj)
        {
            string result = string.Empty;
            string adminName = string.Empty;
            string mealImage = string.Empty;

            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                obj.modifiedBy = userInfo.profileID;
                adminName = userInfo.firstName+ " " + userInfo.lastName ;
            }

            try
            {
                // Returns the service's string unchanged, so the "1" check below gives the same
                // result as falling through. An exception returns an empty string.
                result = await ServiceLink.Deal.AddEditDeal(obj, adminName);
                if (result == "1")
                    return result;
            }
            catch (Exception e)
            {
                return result;
            }
            return result;
        }

        #region Get Seller Folder
        /// <summary>
        /// Looks up the seller's FolderID in the cached list. If the cache is empty or lacks this
        /// profileID, the list is fetched again and replaces the cache. It returns null if the
        /// seller is still not found.
        /// </summary>
        public async Task<string> GetSellerFolder(int? profileID)
        {
            string FolderID = string.Empty;
            List<Entity.Seller> objListSeller = new List<Entity.Seller>();
            Entity.Seller obj = new Entity.Seller();
            if (Session["ListSellerInfo"] == null || !((List<Entity.Seller>)Session["ListSellerInfo"]).Exists(x => x.profileID == profileID))
            {
                objListSeller = await Lookup.GetAllSellers();
                Session["ListSellerInfo"] = objListSeller;
            }
            else
            {
                objListSeller = (List<Entity.Seller>)Session["ListSellerInfo"];
            }
            obj = objListSeller.Find(x => x.profileID == profileID);
            FolderID = obj?.FolderID;
            return FolderID;
        }
        #endregion


        #region Get Seller Name
        /// <summary>
        /// Same cache refresh rule as GetSellerFolder, but returns the seller's displayTitle, or
        /// null when no seller matches.
        /// </summary>
        public async Task<string> GetSellerName(int? profileID)
        {
            string diplayName = string.Empty;
            List<Entity.Seller> objListSeller = new List<Entity.Seller>();
            Entity.Seller obj = new Entity.Seller();
            if (Session["ListSellerInfo"] == null || !((List<Entity.Seller>)Session["ListSellerInfo"]).Exists(x => x.profileID == profileID))
            {
                objListSeller = await Lookup.GetAllSellers();
                Session["ListSellerInfo"] = objListSeller;
            }
            else
            {
                objListSeller = (List<Entity.Seller>)Session["ListSellerInfo"];
            }
            obj = objListSeller.Find(x => x.profileID == profileID);
            diplayName = obj?.displayTitle;
            return diplayName;
        }
        #endregion


        #region SaveDealPhoto
        /// <summary>
        /// Ignores the posted FolderID and uses Session["SelFolderID"] set by the Create GET
        /// action. It returns the stored file name, or an empty string when there is no file, it is
        /// empty, or its type is not allowed.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public string SaveDealPhoto(string FolderID, HttpPostedFileBase fileData)
        {
            string fileName = string.Empty;

            FolderID = (string)Session["SelFolderID"];
            if (fileData != null)
            {

                if (fileData.ContentLength > 0)
                {
                    // Lower-casing the extension makes ".PNG" match ".png". Extensions outside the
                    // four listed, such as ".jpeg", leave isFileSupported false, and nothing is
                    // saved.
                    string fileExtension = Path.GetExtension(fileData.FileName).ToLower();

                    string[] fileExtensions = { ".jpg", ".gif", ".png", ".bmp" };
                    bool isFileSupported = false;
                    foreach (string extension in fileExtensions)
                    {
                        if (fileExtension == extension)
                            isFileSupported = true;
                    }
                    if (isFileSupported)
                    {
                        // The name gets a 17-digit timestamp prefix, then spaces are removed. "My
                        // Photo.png" becomes that prefix followed by "MyPhoto.png", which keeps
                        // repeat uploads of one name apart.
                        string timestamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                        fileName = timestamp + Path.GetFileName(fileData.FileName);
                        fileName = fileName.Replace(" ", string.Empty);
                        string path = Path.Combine(Server.MapPath("~/uploads/Deal/" + FolderID + "/"), fileName);

                        // Creating a thumb subfolder also creates the seller folder above it, so
                        // the SaveAs below has an existing directory to write into.
                        if (!System.IO.Directory.Exists(Server.MapPath("~/uploads/Deal/" + FolderID + "/thumb-60/")))
                        {
                            System.IO.Directory.CreateDirectory(Server.MapPath("~/uploads/Deal/" + FolderID + "/thumb-60/"));
                        }
                        if (!System.IO.Directory.Exists(Server.MapPath("~/uploads/Deal/" + FolderID + "/thumb-200/")))
                        {
                            System.IO.Directory.CreateDirectory(Server.MapPath("~/uploads/Deal/" + FolderID + "/thumb-200/"));
                        }

                        fileData.SaveAs(path);
                        // Both thumbnails are made from the saved original, so SaveAs must run
                        // first. The thumb-60 folder gets size argument 80 and thumb-200 gets 200.
                        Utilitie.CreateSquareThumb("" + Server.MapPath("~/Uploads/Deal/" + FolderID + "/") + fileName + "", "" + Server.MapPath("~/Uploads/Deal/" + FolderID + "/thumb-60/") + fileName + "", 80);
                        Utilitie.CreateSquareThumb("" + Server.MapPath("~/Uploads/Deal/" + FolderID + "/") + fileName + "", "" + Server.MapPath("~/Uploads/Deal/" + FolderID + "/thumb-200/") + fileName + "", 200);

                    }
                    return fileName;
                }
            }

            return fileName;
        }
        #endregion


        #region UploadPic
        /// <summary>
        /// Same upload steps as SaveDealPhoto, but takes the folder from the request and only the
        /// first posted file. Every path returns the file name as JSON, empty when nothing was
        /// saved.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult UploadPic(string FolderID)
        {
            string fileName = string.Empty;
            // Keeps only the last path segment of the given folder. For example, "abc/def" becomes
            // "/abc/def", resolves to a full path, and reduces to "def", so separators in the
            // input never add directory levels.
            FolderID = Path.GetFileName(Path.GetFullPath("/" + FolderID));
            if (Request.Files.Count > 0)
            {
                var file = Request.Files;

                HttpPostedFileBase fileData = file[0];
                if (fileData != null)
                {
                    if (fileData.ContentLength > 0)
                    {
                        string fileExtension = Path.GetExtension(fileData.FileName).ToLower();

                        string[] fileExtensions = { ".jpg", ".gif", ".png", ".bmp" };
                        bool isFileSupported = false;
                        foreach (string extension in fileExtensions)
                        {
                            if (fileExtension == extension)
                                isFileSupported = true;
                        }
                        if (isFileSupported)
                        {
                            string timestamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                            fileName = timestamp + Path.GetFileName(fileData.FileName);
                            fileName = fileName.Replace(" ", string.Empty);
                            string path = Path.Combine(Server.MapPath("~/uploads/Deal/" + FolderID + "/"), fileName);

                            if (!System.IO.Directory.Exists(Server.MapPath("~/uploads/Deal/" + FolderID + "/thumb-60/")))
                            {
                                System.IO.Directory.CreateDirectory(Server.MapPath("~/uploads/Deal/" + FolderID + "/thumb-60/"));
                            }
                            if (!System.IO.Directory.Exists(Server.MapPath("~/uploads/Deal/" + FolderID + "/thumb-200/")))
                            {
                                System.IO.Directory.CreateDirectory(Server.MapPath("~/uploads/Deal/" + FolderID + "/thumb-200/"));
                            }

                            fileData.SaveAs(path);
                            // The original must already be saved here before the two thumbnails
                            // are cut from it, with 80 passed for thumb-60 and 200 for thumb-200.
                            Utilitie.CreateSquareThumb("" + Server.MapPath("~/Uploads/Deal/" + FolderID + "/") + fileName + "", "" + Server.MapPath("~/Uploads/Deal/" + FolderID + "/thumb-60/") + fileName + "", 80);
                            Utilitie.CreateSquareThumb("" + Server.MapPath("~/Uploads/Deal/" + FolderID + "/") + fileName + "", "" + Server.MapPath("~/Uploads/Deal/" + FolderID + "/thumb-200/") + fileName + "", 200);
                        }
                        // A file with an unsupported extension also ends here, with an empty name.
                        return Json(fileName);
                    }

                }
                return Json(fileName);
            }
            else
            {
                return Json(fileName);
            }
        }
        #endregion
        #endregion
    }
}
