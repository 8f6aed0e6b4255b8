/*
 * Serves the admin pages and AJAX endpoints for managing buyer accounts: listing, viewing,
 * creating or editing, activating, deleting, listing favourites and uploading profile pictures.
 * Page actions read the signed-in admin from Session["UserInfo"], send the browser to Home/Index
 * when it is missing, and put the admin's name and photo in ViewBag for the layout. JSON actions
 * hand each request to ServiceLink.Buyer or ServiceLink.Lookup and wrap what comes back, usually
 * as { data = ... }. Lookup lists for the edit form are cached in the session, so each list is
 * fetched from the service only once per session.
 */
using DataTables.AspNet.Core;
using DataTables.AspNet.Mvc5;
using Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using System.Web.UI;
using Utilities;
using utils = Utilities.Utilitie;

namespace ValbeDex.Controllers.Admin
{
    /// <summary>
    /// MVC controller for buyer administration; every action relies on the same "UserInfo" session
    /// entry holding a User.
    /// </summary>
    public class AdminBuyerController : Controller
    {
        // GET: AdminBuyer
        public ActionResult Index()
        {
            User userInfo = new User();
            // Without a signed-in admin the page is not rendered; the request is redirected
            // instead.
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
            return View("Index");
        }

        /// <summary>
        /// Renders a detail page for one record; the view gets the id through ViewData["id"].
        /// </summary>
        public ActionResult SellerDetail(int? id)
        {
            int SellerID = 0;
           
            // A null or zero id leaves SellerID at 0, so the view receives 0 in both cases.
            if (id != 0 && id != null)
            {
               SellerID = Convert.ToInt32(id);
            }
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
            ViewData["id"] = SellerID;

            return View();
        }

        /// <summary>
        /// Server-side source for a DataTables grid: turns the grid's paging, search and sort
        /// request into a BuyerSearchModel, then returns the service rows in DataTables format.
        /// </summary>
        public async System.Threading.Tasks.Task<ActionResult> GetAllBuyers(IDataTablesRequest request,string searchText)
        {
            DataTablesResponse response = DataTablesResponse.Create(request, "");
            try
            {

                #region Sorting for DataTable
                BuyerSearchModel buyerSearch = new BuyerSearchModel();
                // Converts the DataTables row offset to a 1-based page number, e.g. Start 20 with
                // Length 10 gives page 3. A Length of 0 throws a divide-by-zero exception here,
                // and the catch below turns it into an ERROR response.
                buyerSearch.PageNumber = request.Start / request.Length + 1;
                buyerSearch.PageSize = request.Length;
                // Default sort column, kept when the grid sends no sort or sorts on a column not
                // handled in the switch below.
                buyerSearch.SortColumn = "name";
                buyerSearch.SearchedFilterText = request.Search.Value;

                // Only the first column carrying a sort is used, so multi-column sorting in the
                // grid reduces to a single column.
                var sortDetails = request.Columns.Where(x => x.Sort != null).Select(y => new DataTableSorting()
                {
                    Direction = y.Sort.Direction == SortDirection.Ascending ? SortingDirection.Ascending : SortingDirection.Descending,
                    Column = y.Field
                }).FirstOrDefault();
                if (sortDetails != null)
                {
                    // Only email, firstName and lastName change the sort; for any other column
                    // both the default "name" column and the model's default direction stay in
                    // place.
                    switch (sortDetails.Column)
                    {
                        case "email":
                            buyerSearch.SortColumn = " email";
                            buyerSearch.SortDirection = sortDetails.Direction;
                            break;
                        case "firstName":
                            buyerSearch.SortColumn = " firstName";
                            buyerSearch.SortDirection = sortDetails.Direction;
                            break;
                        case "lastName":
                            buyerSearch.SortColumn = " lastName";
                            buyerSearch.SortDirection = sortDetails.Direction;
                            break;
                    }
                }
                #endregion

                // The service returns one page of rows, and every row carries the overall match
                // count in TotalRecords.
                List<Profile> userList = await ServiceLink.Buyer.GetAllBuyers(buyerSearch);

                // Both the total and the filtered record counts come from the first row's
                // TotalRecords; an empty page reports 0 for both.
                response = DataTablesResponse.Create(request, userList.Count() > 0 ? userList[0].TotalRecords : userList.Count(), userList.Count() > 0 ? userList[0].TotalRecords : userList.Count(), userList);

            }
            catch (Exception ex)
            {
                Utilities.ExceptionHandler.ExceptionLog.SaveLog(ex);
                // On failure the client gets a JSON string holding an ERROR property with the
                // exception message instead of a DataTables payload.
                return Json(JObject.FromObject(new { ERROR = ex.Message }).ToString(), JsonRequestBehavior.AllowGet);
            }
            return new DataTablesJsonResult(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public async Task<JsonResult> GetBuyer(string id)
        {
            // Parsing sits outside the try block, so a missing or non-numeric id throws to the MVC
            // pipeline rather than returning JSON.
            int BuyerID = Int32.Parse(id);
            Profile obj = new Profile();
            #region service call
            try
            {
                obj = await ServiceLink.Buyer.GetUserByID(BuyerID);
            }
            catch (Exception)
            {
            }
            #endregion
            var jsonResult = Json(new { data = obj });
            // Lifts the serializer's default length limit so large profiles are not rejected
            // during serialization.
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }


        [HttpPost]
        public async Task<JsonResult> DeleteBuyer(string id)
        {
            string result = string.Empty;
            int BuyerID = Int32.Parse(id);
            // Stays 0 when there is no session, so the service is then called with admin id 0.
            int AdminID = 0;
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                AdminID = userInfo.profileID;
            }

            #region service call
            try
            {
                result = await ServiceLink.Buyer.DeleteBuyer(BuyerID, AdminID);
            }

            catch (Exception)
            {
            }
            #endregion
            var jsonResult = Json(new { data = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }


        [HttpPost]
        public async Task<JsonResult> MarkActiveBuyer(string id, bool isActive)
        {
            string result = string.Empty;
            int BuyerID = Int32.Parse(id);
            int AdminID = 0;
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                AdminID = userInfo.profileID;
            }

            #region service call
            try
            {
                result = await ServiceLink.Buyer.MarkBuyerActive(BuyerID, isActive, AdminID);
            }

            catch (Exception)
            {
            }
            #endregion

            var jsonResult = Json(new { data = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        [HttpPost]
        public async Task<JsonResult> GetBuyerFavourites(string id)
        {
            List<UserFavourites> FavouriteList = new List<UserFavourites>();
            try
            {
                int ProfileID = Int32.Parse(id);
                FavouriteList = await ServiceLink.Buyer.GetBuyerFavourite(ProfileID);
                // Adds the creation date as DateTime ticks to every item, giving the client a
                // plain number to sort or compare on.
                FavouriteList.ForEach(r => r.dateCreatedTicks = Convert.ToDateTime(r.dateCreated).Ticks);
            }
            catch (Exception ex)
            {
                Utilities.ExceptionHandler.ExceptionLog.SaveLog(ex);
                return Json(JObject.FromObject(new { ERROR = ex.Message }).ToString(), JsonRequestBehavior.AllowGet);
            }
            return Json(new { data = FavouriteList });
        }

        /// <summary>
        /// Renders the add/edit buyer form; id selects the buyer to edit, and 0 or null is passed
        /// on as 0.
        /// </summary>
        public async Task<ActionResult> Create(int? id)
        {
            Int32 BuyerID = 0;
            Profile  obj = new Profile();
            obj.addressList = new List<UserAddress>();
            List<Country> objCountry = new List<Country>();
            List<City> objCity = new List<City>();
            List<Title> objTitle = new List<Title>();
            List<Gender> objGender = new List<Gender>();
            List<MaritalStatus> objMaritalStatus = new List<MaritalStatus>();
            List<AddressType> objAddressType = new List<AddressType>();

            #region Get UserInfo Data
            User userInfo = new User();
            if (Session["UserInfo"] != null)
            {
                userInfo = (User)Session["UserInfo"];
            }
            else
            {
                return RedirectToAction("Index", "Home");
            }
            #endregion

            try
            {
                #region For Countries
                // Each lookup below follows the same pattern: fetch from the service when the
                // session key is empty, store the list under that key, and otherwise reuse the
                // stored list for the rest of the session.
                if (Session["ListCountries"] == null)
                {
                    objCountry = await ServiceLink.Lookup.GetCountries();
                    Session["ListCountries"] = objCountry;
                }
                else
                {
                    objCountry = (List<Country>)Session["ListCountries"];
                }
                #endregion

                #region For Cities
                if (Session["ListCities"] == null)
                {
                    objCity = await ServiceLink.Lookup.GetCities();
                    Session["ListCities"] = objCity;
                }
                else
                {
                    objCity = (List<City>)Session["ListCities"];
                }
                #endregion

                #region For Title
                if (Session["ListTitle"] == null)
                {
                    objTitle = await ServiceLink.Lookup.GetProfileTitles();
                    Session["ListTitle"] = objTitle;
                }
                else
                {
                    objTitle = (List<Title>)Session["ListTitle"];
                }
                #endregion

                #region For GetGenders
                if (Session["ListGenders"] == null)
                {
                    objGender = await ServiceLink.Lookup.GetGenders();
                    Session["ListGenders"] = objGender;
                }
                else
                {
                    objGender = (List<Gender>)Session["ListGenders"];
                }
                #endregion

                #region For GetMaritalStatus
                if (Session["ListMaritalStatus"] == null)
                {
                    objMaritalStatus = await ServiceLink.Lookup.GetMaritalStatus();
                    Session["ListMaritalStatus"] = objMaritalStatus;
                }
                else
                {
                    objMaritalStatus = (List<MaritalStatus>)Session["ListMaritalStatus"];
                }
                #endregion

                #region For AddressType
                if (Session["ListAddressTypes"] == null)
                {
                    objAddressType = await ServiceLink.Lookup.GetAddressTypes();
                    Session["ListAddressTypes"] = objAddressType;
                }
                else
                {
                    objAddressType = (List<AddressType>)Session["ListAddressTypes"];
                }
                #endregion

                // Like SellerDetail, null and 0 both produce 0 in ViewData["id"].
                if (id != 0 && id != null)
                {
                    BuyerID = Convert.ToInt32(id);
                }

                      JavaScriptSerializer serializer = new JavaScriptSerializer();
                // These ViewBag entries are set only after all lookups succeed; if any lookup
                // throws, the empty catch skips them and the view is still returned without them.
                ViewBag.ListCountries = objCountry;
                ViewBag.ListCities = objCity;
                ViewBag.ListTitles = objTitle;
                ViewBag.ListGenders = objGender;
                ViewBag.ListMaritalStatus = objMaritalStatus;
                ViewBag.ListAddressType = objAddressType;
                ViewBag.name = userInfo.username;
                ViewBag.photo = userInfo.profilePhoto;
                ViewBag.userInfo = userInfo;

                ViewData["id"] = BuyerID;
            }
            catch (Exception)
            {
            }
            return View();
        }

        [HttpPost]
        public async Task<JsonResult> Create(User obj)
        {
            string result = string.Empty;
            string adminName = string.Empty;
            string extProfile = string.Empty;
            string extBannar = string.Empty;
            // A password is only transformed for a new record (profileID 0) that supplied one;
            // edits pass the password field through unchanged.
            if (obj.profileID == 0 && !string.IsNullOrEmpty(obj.password))
            {
              obj.password = Utilities.Encryption.GetEncryptedStringOld(obj.password, false);
            }

            // Every save marks the buyer active, whatever the client sent.
            obj.isActive = true;

            // Without a session, modifiedBy keeps whatever the posted object held and adminName
            // stays empty when passed to the service.
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                obj.modifiedBy = userInfo.profileID;
                adminName=userInfo.firstName + " " + userInfo.lastName;
            }
            #region service call
            try
            {
                result = await ServiceLink.Buyer.AddEditBuyer(obj, adminName);
            }
            catch (Exception)
            {
            }
            #endregion
            var jsonResult = Json(new { data = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Saves the first uploaded image under ~/uploads/ProfilePictures and makes 70 px and 200
        /// px square thumbnails in thumb-70 and thumb-200. It returns the stored file name as JSON,
        /// or an empty string when no file, an empty file or a disallowed extension is sent.
        /// FolderID is not read.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult UploadProfilePic(string FolderID)
        {
            string DestinationFileName = string.Empty;
            if (Request.Files.Count > 0)
            {
                var file = Request.Files[0];

                if (file == null)
                {
                    return Json(DestinationFileName);
                }
                else
                {
                    if (file.ContentLength > 0)
                    {
                        // The extension is lower-cased first, so ".JPG" matches ".jpg"; any
                        // extension outside the four listed leaves isValid false and nothing is
                        // written.
                        string extension = System.IO.Path.GetExtension(file.FileName).ToLower();
                        string[] arrImageExtensions = { ".jpg", ".gif", ".png", ".bmp" };
                        bool isValid = false;
                        foreach (string imageExt in arrImageExtensions)
                        {
                            if (extension == imageExt) isValid = true;
                        }

                        if (isValid)
                        {
                            // A 17-digit timestamp down to milliseconds is put in front of the
                            // original name so repeated uploads of the same file get different
                            // names; spaces are then removed from the whole name, e.g. "my
                            // pic.png" becomes the timestamp followed by "mypic.png".
                            string timStamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                            string fileNameWithTimeStamp = timStamp + System.IO.Path.GetFileName(file.FileName);
                            DestinationFileName = fileNameWithTimeStamp.Replace(" ", string.Empty);
                            var destinationPath = System.IO.Path.Combine(Server.MapPath("~/uploads/ProfilePictures"), DestinationFileName);
                            // The thumbnail folders are created when missing, because the
                            // thumbnails written below go into these subfolders.
                            if (!Directory.Exists(Server.MapPath("~/uploads/ProfilePictures/thumb-70/")))
                            {
                                Directory.CreateDirectory(Server.MapPath("~/uploads/ProfilePictures/thumb-70/"));
                            }
                            if (!Directory.Exists(Server.MapPath("~/uploads/ProfilePictures/thumb-200/")))
                            {
                                Directory.CreateDirectory(Server.MapPath("~/uploads/ProfilePictures/thumb-200/"));
                            }

                            // The original must be saved before the thumbnail calls, which read it
                            // from disk by the same file name.
                            file.SaveAs(destinationPath);
                            /*Resize 70 for thumbnails*/
                            utils.CreateSquareThumb(Server.MapPath("~/Uploads/ProfilePictures/") + DestinationFileName, Server.MapPath("~/Uploads/ProfilePictures/thumb-70/") + DestinationFileName, 70);
                            // The last argument is the side length in pixels, so this makes the
                            // 200 px version next to the 70 px one.
                            utils.CreateSquareThumb(Server.MapPath("~/Uploads/ProfilePictures/") + DestinationFileName, Server.MapPath("~/Uploads/ProfilePictures/thumb-200/") + DestinationFileName, 200);

                        }

                        // For a non-empty file with a disallowed extension, DestinationFileName is
                        // still empty here, so the client receives an empty string.
                        return Json(DestinationFileName);
                    }

                    return Json(DestinationFileName);
                }
            }
            return Json(DestinationFileName);

        }

    }
}
