/*
 * Serves pages and AJAX endpoints for managing seller records: a paged grid, viewing, creating,
 * editing, deleting, activating and changing registration status, plus file downloads and image
 * uploads. Most actions read the signed-in user from Session["UserInfo"], parse string ids into
 * ints and pass them to ServiceLink.Seller or ServiceLink.Lookup. Replies are wrapped as JSON
 * under obj, SUCCESS or ERROR. Lookup lists are cached in the session on first use, and Index and
 * Create share the registration-status key. Upload actions store images under ~/uploads with a
 * timestamp-prefixed name and return that name.
 */
using DataTables.AspNet.Core;
using DataTables.AspNet.Mvc5;
using Entity;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Utilities;

namespace ValbeDex.Controllers.Admin
{
    /// <summary>
    /// Keeps no fields. The signed-in user and the cached lookup lists live in Session, so each
    /// action reads them again.
    /// </summary>
    public class AdminSellerController : Controller
    {

        /// <summary>
        /// Renders the seller list page. Without a session user it redirects to Home/Index before
        /// loading anything.
        /// </summary>
        public async Task<ActionResult> Index()
        {
            User userInfo = new User();
            if (Session["UserInfo"] != null)
            {
                userInfo = (User)Session["UserInfo"];
            }
            else { return RedirectToAction("Index", "Home"); }

            List<RegisterationStatus> objSellerRegStatus = new List<RegisterationStatus>();

            // Registration statuses are fetched once per session and reused afterwards. Create
            // reads and fills the same key, so whichever runs first populates it.
            if (Session["ListRegisterationStatus"] == null)
            {
                objSellerRegStatus = await ServiceLink.Lookup.GetRegistrationStatus();
                Session["ListRegisterationStatus"] = objSellerRegStatus;
            }
            else
            {
                objSellerRegStatus = (List<RegisterationStatus>)Session["ListRegisterationStatus"];
            }

            // The statuses reach the view through ViewData, while the user details go through
            // ViewBag.
            ViewData["ListRegisterationStatus"] = objSellerRegStatus;

            ViewBag.name = userInfo.username;
            ViewBag.photo = userInfo.profilePhoto;
            ViewBag.userInfo = userInfo;

            return View();
        }


        /// <summary>
        /// Answers a DataTables server-side request. Paging, search text and sort are turned into a
        /// SellerSearchModel. The service returns one page of sellers, and each row carries the
        /// overall match count. The filter text comes from request.Search.Value.
        /// </summary>
        public async Task<ActionResult> GetAllSellers(IDataTablesRequest request, string searchText,string registrationID)
        {
            // Placeholder response. It is replaced after a successful query; on failure the catch
            // returns its own JSON instead.
            DataTablesResponse response = DataTablesResponse.Create(request, "");
            try
            {
                var sellerSearch = new SellerSearchModel();

                // DataTables sends a zero-based row offset, and dividing by the page length gives
                // a one-based page. For Start 20 and Length 10, PageNumber is 3. A Length of 0
                // throws DivideByZeroException, which the catch turns into an ERROR reply.
                sellerSearch.PageNumber = (request.Start / request.Length) + 1;
                sellerSearch.PageSize = request.Length;
                // Default sort, kept unless a recognised column is sorted below.
                sellerSearch.SortColumn = "name";
                sellerSearch.SearchedFilterText = request.Search.Value;
                // registrationID must parse as an int. Null or non-numeric text throws and ends in
                // the ERROR reply.
                sellerSearch.RegistrationStatus = int.Parse(registrationID);

                // Only the first column with sort information is used, so multi-column sorting
                // from the grid is reduced to that one column.
                DataTableSorting sortDetails = request.Columns.Where(x => x.Sort != null).
                    Select(y => new DataTableSorting
                    {
                        Direction = y.Sort.Direction == SortDirection.Ascending ? SortingDirection.Ascending : SortingDirection.Descending,
                        Column = y.Field
                    }).FirstOrDefault();

                if (sortDetails != null)
                {
                    // Only four grid fields map to a sort column. Any other field leaves
                    // SortColumn as name and SortDirection at whatever SellerSearchModel sets by
                    // default.
                    switch (sortDetails.Column)
                    {
                        case "email":
                            sellerSearch.SortColumn = " email";
                            sellerSearch.SortDirection = sortDetails.Direction;
                            break;
                        case "firstName":
                            sellerSearch.SortColumn = " firstName";
                            sellerSearch.SortDirection = sortDetails.Direction;
                            break;
                        case "lastName":
                            sellerSearch.SortColumn = " lastName";
                            sellerSearch.SortDirection = sortDetails.Direction;
                            break;    
                        case "registrationStatus":
                            sellerSearch.SortColumn = " registrationStatus";
                            sellerSearch.SortDirection = sortDetails.Direction;
                            break;
                    }
                }


                var sellerList = await ServiceLink.Seller.GetAllSellers(sellerSearch);
                // Total and filtered counts both come from TotalRecords on the first row, so the
                // grid shows the same number for both. An empty page reports 0 for each. For
                // example, 45 matches with page size 10 give 10 rows, each carrying 45.
                response = DataTablesResponse.Create(request,
                sellerList.Count() > 0 ? sellerList[0].TotalRecords : sellerList.Count(),
                sellerList.Count() > 0 ? sellerList[0].TotalRecords : sellerList.Count(), sellerList);
            }
            catch (Exception ex)
            {
                // Failures are logged and returned as a JSON string with an ERROR property, not as
                // a DataTables response.
                Utilities.ExceptionHandler.ExceptionLog.SaveLog(ex);
                return Json(JObject.FromObject(new { ERROR = ex.Message }).ToString(), JsonRequestBehavior.AllowGet);
            }
            return new DataTablesJsonResult(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns one seller by id as JSON. id must parse as an int, and the parse sits outside
        /// the try.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetSeller(string id)
        {
            int SellerID = int.Parse(id);

            Seller objSeller = new Seller();
            try
            {
                objSeller = await ServiceLink.Seller.GetSellerByID(SellerID);
                // DOBTicks is filled from DOB converted to a DateTime and then to ticks
                // (100-nanosecond intervals since 0001-01-01). If the lookup or this conversion
                // throws, the reply carries whatever objSeller held at that point: either the
                // blank Seller or the fetched one without ticks.
                objSeller.profile.DOBTicks = Convert.ToDateTime(objSeller.profile.DOB).Ticks;
            }
            catch (Exception ex) { }

            var JSONObj = Json(new { obj = objSeller });
            // JsonResult limits serialized length by default. Raising the limit to int.MaxValue
            // lets a large seller object serialize instead of failing.
            JSONObj.MaxJsonLength = int.MaxValue;
            return JSONObj;
        }

        /// <summary>
        /// Saves a new or edited seller and returns the service's result string under obj.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> AddNewEditSeller(Seller obj)
        {
            string adminName = string.Empty;
            // modifiedBy, the admin name and a new FolderID are set only when a session user
            // exists. Without one, the seller is passed on with adminName empty.
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                obj.modifiedBy = userInfo.profileID;
                adminName = userInfo.firstName + " " + userInfo.lastName;
                // profileID 0 marks a new seller, which gets a fresh GUID string as its FolderID.
                // Existing sellers keep the posted value.
                if (obj.profileID == 0)
                {
                    obj.FolderID = Guid.NewGuid().ToString();
                }
            }

            string result = string.Empty;
            try
            {
                // Service failures come back as a JSON string with ERROR holding the exception
                // message.
                result = await ServiceLink.Seller.AddEditSeller(obj, adminName);
            }
            catch (Exception ex) { return Json(JObject.FromObject(new { ERROR = ex.Message }).ToString(), JsonRequestBehavior.AllowGet); }

            var JSONObj = Json(new { obj = result });
            JSONObj.MaxJsonLength = Int32.MaxValue;
            return JSONObj;
        }

        /// <summary>
        /// Deletes the seller with the given profile id and records the admin's profile id, or 0
        /// when there is no session user. Any exception from the service leaves result empty, so
        /// the client receives obj as an empty string.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> DeleteSeller(string id)
        {
            string result = string.Empty;
            int profileID = int.Parse(id);
            int AdminID = 0;
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                AdminID = userInfo.profileID;
            }

            try
            {
                result = await ServiceLink.Seller.DeleteSeller(profileID,AdminID);
            }
            catch (Exception ex) { }

            var JSONObj = Json(new { obj = result });
            JSONObj.MaxJsonLength = Int32.MaxValue;
            return JSONObj;
        }


        /// <summary>
        /// Sets a seller's active flag. It follows the DeleteSeller pattern: AdminID falls back to
        /// 0, and a failing call yields an empty obj.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> MarkActiveSeller(string id, bool isActive)
        {
            string result = string.Empty;
            int SellerID = int.Parse(id);

            int AdminID = 0;
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                AdminID = userInfo.profileID;
            }

            try
            {
                result = await ServiceLink.Seller.MarkSellerActive(SellerID, isActive, AdminID);
            }
            catch (Exception ex) { }

            var JSONObj = Json(new { obj = result });
            JSONObj.MaxJsonLength = Int32.MaxValue;
            return JSONObj;
        }


        /// <summary>
        /// Moves a seller to statusID. Both the seller id and the profile id must parse as ints.
        /// The service takes them in the order profile, admin, status, seller.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> ChangeRegistrationStatus(string id, string pID, int statusID)
        {
            string result = string.Empty;
            int SellerID = int.Parse(id);
            int ProfileID = int.Parse(pID);
            int AdminID = 0;
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                AdminID = userInfo.profileID;
            }

            try
            {
                result = await ServiceLink.Seller.ChangeRegistrationStatus(ProfileID, AdminID,statusID, SellerID);
            }
            catch (Exception ex) { }

            var JSONObj = Json(new { obj = result });
            JSONObj.MaxJsonLength = Int32.MaxValue;
            return JSONObj;
        }

        /// <summary>
        /// Returns a profile's address history. Parse and service errors are logged and returned as
        /// an ERROR JSON string.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetSellerAddressHistory(string id)
        {
            List<ProfileAddress> HistoryList = new List<ProfileAddress>();
            try
            {
                int ProfileID = int.Parse(id);
                HistoryList = await ServiceLink.Seller.GetSellerAddressHistory(ProfileID);
                // Each entry gets dateCreatedTicks from its dateCreated. A single unconvertible
                // date sends the whole request to the catch.
                HistoryList.ForEach(r => r.dateCreatedTicks = Convert.ToDateTime(r.dateCreated).Ticks);
            }
            catch (Exception ex)
            {
                Utilities.ExceptionHandler.ExceptionLog.SaveLog(ex);
                return Json(JObject.FromObject(new { ERROR = ex.Message }).ToString(), JsonRequestBehavior.AllowGet);
            }
            return Json(new { obj = HistoryList });
        }

        /// <summary>
        /// Same shape as GetSellerAddressHistory, filling statusDateTicks from statusDate for each
        /// registration history entry.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetRegistrationStatusHistory(string id)
        {
            List<RegistrationHistory> HistoryList = new List<RegistrationHistory>();
            try
            {
                int ProfileID = int.Parse(id);
                HistoryList = await ServiceLink.Seller.GetSellerRegistrationHistory(ProfileID);
                HistoryList.ForEach(r => r.statusDateTicks = Convert.ToDateTime(r.statusDate).Ticks);
            }
            catch (Exception ex)
            {
                Utilities.ExceptionHandler.ExceptionLog.SaveLog(ex);
                return Json(JObject.FromObject(new { ERROR = ex.Message }).ToString(), JsonRequestBehavior.AllowGet);
            }
            return Json(new { obj = HistoryList });
        }

        /// <summary>
        /// Same shape again for a profile's documents, filling dateCreatedTicks from dateCreated.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetSellerDocuments(string id)
        {
            List<Documents> DocumentList = new List<Documents>();
            try
            {
                int ProfileID = int.Parse(id);
                DocumentList = await ServiceLink.Seller.GetSellerDocuments(ProfileID);
                DocumentList.ForEach(r => r.dateCreatedTicks =Convert.ToDateTime(r.dateCreated).Ticks);
            }
            catch (Exception ex)
            {
                Utilities.ExceptionHandler.ExceptionLog.SaveLog(ex);
                return Json(JObject.FromObject(new { ERROR = ex.Message }).ToString(), JsonRequestBehavior.AllowGet);
            }
            return Json(new { obj = DocumentList });
        }

        /// <summary>
        /// Zips every file directly inside ~/Uploads/{id} into an in-memory Attachments.zip.
        /// Subfolders are not included, and entries are named by file name only. When the folder is
        /// missing or resolves outside the uploads root, null is returned, which MVC sends as an
        /// empty response.
        /// </summary>
        public object DownloadSellerAllFiles(string id)
        {
            var FolderName = "~/Uploads/" + id;
            // The full-path prefix test rejects ids such as ../ that would map the folder outside
            // ~/Uploads/.
            if (System.IO.Directory.Exists(Server.MapPath(FolderName)) && System.IO.Path.GetFullPath(Server.MapPath(FolderName)).StartsWith(Server.MapPath("~/Uploads/")))
            {
                var fileNames = new List<string>();
                var folderPath = Server.MapPath(FolderName);

                var fileSet = new System.IO.DirectoryInfo(folderPath);
                var index = 0;
                foreach (var fileInfo in fileSet.GetFiles())
                {
                    fileNames.Add(fileInfo.Name);
                    index++;
                }

                using (var ms = new System.IO.MemoryStream())
                {
                    // leaveOpen is true so the MemoryStream survives disposal of the archive.
                    // Disposing the archive writes the zip's central directory, so ToArray must
                    // run after this using block ends or the bytes would not form a readable zip.
                    using (var archive = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Create, true))
                        for (int i = 0; i < fileNames.Count; i++)
                        {
                            // CreateEntryFromFile is an extension method called here in static
                            // form. Each entry name is the bare file name.
                            System.IO.Compression.ZipFileExtensions.CreateEntryFromFile(archive, System.IO.Path.Combine(folderPath, fileNames[i]), fileNames[i]);
                        }

                    return File(ms.ToArray(), "application/zip", "Attachments.zip");
                }
            }
            return null;
        }

        /// <summary>
        /// Returns one file under ~/Uploads/ as a binary download named after the file. url is a
        /// path relative to the uploads root and may include a subfolder.
        /// </summary>
        public object DownloadSellerFile(string url)
        {
            var filepath = "~/Uploads/" + url;

            // As with the folder download, the file must exist and its full path must stay under
            // the uploads root. Otherwise null gives an empty response.
            if ((System.IO.File.Exists(Server.MapPath(filepath))) && System.IO.Path.GetFullPath(Server.MapPath(filepath)).StartsWith(Server.MapPath("~/Uploads/")))
            {
                // The whole file is read into memory before being sent.
                var filenBytes = System.IO.File.ReadAllBytes(Server.MapPath(filepath));
                var fileName = System.IO.Path.GetFileName(Server.MapPath(filepath));
                var fileContentRes = new FileContentResult(filenBytes, "application/octet-stream");
                fileContentRes.FileDownloadName = fileName;
                return fileContentRes;
            }
            return null;
        }

        /// <summary>
        /// Shows the seller form. A null or 0 id yields a blank Seller whose address and profile
        /// are already empty objects; any other id loads that seller.
        /// </summary>
        public async Task<ActionResult> Create(int? id)
        {
            int SellerID = 0;
            Seller obj = new Seller();
            obj.address = new UserAddress();
            obj.profile = new Client();

            User userInfo = new User();
            if (Session["UserInfo"] != null)
            {
                userInfo = (User)Session["UserInfo"];
            }
            else { return RedirectToAction("Index", "Home"); }
            List<Country> objCountry = new List<Country>();
            List<City> objCity = new List<City>();
            List<Title> objTitle = new List<Title>();
            List<Gender> objGender = new List<Gender>();
            List<MaritalStatus> objMaritalStatus = new List<MaritalStatus>();
            List<RegisterationStatus> objSellerRegStatus = new List<RegisterationStatus>();

            try
            {
                // Each lookup list is loaded from the service once per session and cached under
                // its own key. Later visits cast the cached list back.
                if (Session["ListCountries"] == null)
                {
                    objCountry = await ServiceLink.Lookup.GetCountries();
                    Session["ListCountries"] = objCountry;
                }
                else
                {
                    objCountry = (List<Country>)Session["ListCountries"];
                }

                if (Session["ListCities"] == null)
                {
                    objCity = await ServiceLink.Lookup.GetCities();
                    Session["ListCities"] = objCity;
                }
                else
                {
                    objCity = (List<City>)Session["ListCities"];
                }


                if (Session["ListTitle"] == null)
                {
                    objTitle = await ServiceLink.Lookup.GetProfileTitles();
                    Session["ListTitle"] = objTitle;
                }
                else
                {
                    objTitle = (List<Title>)Session["ListTitle"];
                }

                if (Session["ListGenders"] == null)
                {
                    objGender = await ServiceLink.Lookup.GetGenders();
                    Session["ListGenders"] = objGender;
                }
                else
                {
                    objGender = (List<Gender>)Session["ListGenders"];
                }

                if (Session["ListMaritalStatus"] == null)
                {
                    objMaritalStatus = await ServiceLink.Lookup.GetMaritalStatus();
                    Session["ListMaritalStatus"] = objMaritalStatus;
                }
                else
                {
                    objMaritalStatus = (List<MaritalStatus>)Session["ListMaritalStatus"];
                }

                if (Session["ListRegisterationStatus"] == null)
                {
                    objSellerRegStatus = await ServiceLink.Lookup.GetRegistrationStatus();
                    Session["ListRegisterationStatus"] = objSellerRegStatus;
                }
                else
                {
                    objSellerRegStatus = (List<RegisterationStatus>)Session["ListRegisterationStatus"];
                }

                // Convert.ToInt32 unwraps the nullable id, which is already known to be non-null
                // and non-zero here.
                if (id != null && id != 0)
                {
                    SellerID = Convert.ToInt32(id);
                    obj = await ServiceLink.Seller.GetSellerByID(SellerID);
                }


                JavaScriptSerializer serializer = new JavaScriptSerializer();
                ViewBag.ListCountries = objCountry;
                ViewBag.ListCities = objCity;
                ViewBag.ListTitles = objTitle;
                ViewBag.ListGenders = objGender;
                ViewBag.ListMaritalStatus = objMaritalStatus;
                ViewBag.ListSellerRegStatus = objSellerRegStatus;
                ViewBag.name = userInfo.username;
                ViewBag.photo = userInfo.profilePhoto;
                ViewBag.userInfo = userInfo;
                // The view receives 0 for a new seller, otherwise the requested seller's id.
                ViewData["id"] = SellerID;
            }
            catch (Exception ex) { }

            // If any lookup or the seller fetch throws, the view still renders. The lists and
            // seller loaded before the failure are kept, and ViewBag values set after it are
            // absent.
            return View(obj);
        }

        /// <summary>
        /// Saves the form posted by the Create page. Returns a JSON string with SUCCESS holding the
        /// service result, or ERROR with the exception message.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> Create(Seller obj)
        {
            string result = string.Empty;
            string adminName = string.Empty;
            string extProfile = string.Empty;
            string extBannar = string.Empty;

            // Only new sellers (profileID 0) with a non-empty password have it encrypted here. On
            // edits the posted password goes to the service as received.
            if (obj.profileID == 0 && !string.IsNullOrEmpty(obj.profile.password))
            {
                obj.profile.password = Encryption.GetEncryptedStringOld(obj.profile.password, false);
            }
            // Every save through this action marks the seller active, whatever was posted.
            obj.isActive = true;
            // offerDelivery is switched on when a delivery range is given but never switched off
            // here. An empty range leaves the posted value.
            if (!string.IsNullOrEmpty(obj.deliveryRange))
            {
                obj.offerDelivery = true;
            }

 
            // Unlike AddNewEditSeller, this action assigns no FolderID to new sellers.
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                obj.modifiedBy = userInfo.profileID;
                adminName = userInfo.firstName + " " + userInfo.lastName;
            }

            try
            {      
                result = await ServiceLink.Seller.AddEditSeller(obj, adminName);

            }
            catch (Exception ex)
            {
                return Json(JObject.FromObject(new { ERROR = ex.Message }).ToString(), JsonRequestBehavior.AllowGet);
            }
            return Json(JObject.FromObject(new { SUCCESS = result }).ToString());
        }


        /// <summary>
        /// Saves the first uploaded file as a banner image plus a 600 thumbnail and returns the
        /// stored file name as JSON. An empty string comes back when there is no file, the file is
        /// empty, or its extension is not one of the four allowed.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult UploadBanner(string FolderID)
        {
            string filePath = string.Empty;
            if (Request.Files.Count > 0)
            {
                var file = Request.Files;

                HttpPostedFileBase fileData = file[0];
                if (fileData != null)
                {
                    if (fileData.ContentLength > 0)
                    {
                        // The extension check is case-insensitive through ToLower. A name with no
                        // extension yields an empty string and fails the check.
                        var ext = System.IO.Path.GetExtension(fileData.FileName).ToLower();
                        var allowedExts = new string[] { ".jpg", ".gif", ".png", ".bmp" };
                        bool Valid = false;
                        foreach (var v in allowedExts)
                        {
                            if (ext == v) Valid = true;
                        }

                        if (Valid)
                        {
                            // The stored name is a millisecond timestamp prefix plus the original
                            // name, with spaces stripped. For example, "my banner.png" becomes the
                            // 17-digit timestamp followed by "mybanner.png".
                            string dateStr = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                            string fileUpload = dateStr + System.IO.Path.GetFileName(fileData.FileName);
                            filePath = fileUpload.Replace(" ", string.Empty);
                            string path = System.IO.Path.Combine(Server.MapPath("~/uploads/Banners"), filePath);
                            // Creating thumb-600 also creates the Banners folder above it, so
                            // SaveAs below has a folder to write into.
                            if (!System.IO.Directory.Exists(Server.MapPath("~/uploads/Banners/thumb-600/")))
                            {
                                System.IO.Directory.CreateDirectory(Server.MapPath("~/uploads/Banners/thumb-600/"));
                            }

                            fileData.SaveAs(path);
                            // Utilitie.CreateSquareThumb is given the saved original, the target
                            // in thumb-600 and the size 600. It reads the file just written, so it
                            // must follow SaveAs.
                            Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/Banners/") + filePath, Server.MapPath("~/Uploads/Banners/thumb-600/") + filePath, 600);
                        }

                        return Json(filePath);
                    }
                    return Json(filePath);
                }
                return Json(filePath);
            }
            else
            {
                return Json(filePath);
            }
        }

        /// <summary>
        /// Profile-picture counterpart of UploadBanner: same checks and naming, stored under
        /// ProfilePictures with 70 and 200 thumbnails.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult UploadProfilePic(string FolderID)
        {
            string filePath = string.Empty;
            if (Request.Files.Count > 0)
            {
                var file = Request.Files;

                HttpPostedFileBase fileData = file[0];
                if (fileData != null)
                {
                    if (fileData.ContentLength > 0)
                    {
                        var ext = System.IO.Path.GetExtension(fileData.FileName).ToLower();
                        var allowedExts = new string[] { ".jpg", ".gif", ".png", ".bmp" };
                        bool Valid = false;
                        foreach (var v in allowedExts)
                        {
                            if (ext == v) Valid = true;
                        }

                        if (Valid)
                        {
                            string dateStr = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                            string fileUpload = dateStr + System.IO.Path.GetFileName(fileData.FileName);
                            filePath = fileUpload.Replace(" ", string.Empty);
                            string path = System.IO.Path.Combine(Server.MapPath("~/uploads/ProfilePictures"), filePath);
                            // Both thumbnail folders are created up front, which also creates
                            // ProfilePictures itself.
                            if (!System.IO.Directory.Exists(Server.MapPath("~/uploads/ProfilePictures/thumb-70/")))
                            {
                                System.IO.Directory.CreateDirectory(Server.MapPath("~/uploads/ProfilePictures/thumb-70/"));
                            }

                            if (!System.IO.Directory.Exists(Server.MapPath("~/uploads/ProfilePictures/thumb-200/")))
                            {
                                System.IO.Directory.CreateDirectory(Server.MapPath("~/uploads/ProfilePictures/thumb-200/"));
                            }

                            fileData.SaveAs(path);
                            // Both thumbnails are made from the same saved original, one after the
                            // other.
                            Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/ProfilePictures/") + filePath, Server.MapPath("~/Uploads/ProfilePictures/thumb-70/") + filePath, 70);
                            Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/ProfilePictures/") + filePath, Server.MapPath("~/Uploads/ProfilePictures/thumb-200/") + filePath, 200);
                        }

                        return Json(filePath);
                    }
                    return Json(filePath);
                }
                return Json(filePath);
            }
            else
            {
                return Json(filePath);
            }
        }

        /// <summary>
        /// Saves a profile photo with the same extension check and timestamp naming, but makes no
        /// thumbnails and creates no folders, so ~/uploads/ProfilePictures/ must already exist.
        /// Returns the stored name, or an empty string when nothing is saved.
        /// </summary>
        public string SaveProfilePhoto(HttpPostedFileBase fileData)
        {
            string filePath = string.Empty;
            if (fileData != null)
            {
                if (fileData.ContentLength > 0)
                {
                    var ext = System.IO.Path.GetExtension(fileData.FileName).ToLower();
                    var allowedExts = new string[] { ".jpg", ".gif", ".png", ".bmp" };
                    bool Valid = false;
                    foreach (var v in allowedExts)
                    {
                        if (ext == v) Valid = true;
                    }

                    if (Valid)
                    {
                        string dateStr = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                        string fileUpload = dateStr + System.IO.Path.GetFileName(fileData.FileName);
                        filePath = fileUpload.Replace(" ", string.Empty);
                        string path = System.IO.Path.Combine(Server.MapPath("~/uploads/ProfilePictures/"), filePath);

                        fileData.SaveAs(path);
                    }

                    return filePath;
                }
            }
            return filePath;
        }

        /// <summary>
        /// Banner variant of SaveProfilePhoto. It writes into ~/uploads/Banners/ with no thumbnail
        /// and returns the stored name or an empty string.
        /// </summary>
        public string SaveBannarPhoto(HttpPostedFileBase fileData)
        {
            string filePath = string.Empty;
            if (fileData != null)
            {
                if (fileData.ContentLength > 0)
                {
                    var ext = System.IO.Path.GetExtension(fileData.FileName).ToLower();
                    var allowedExts = new string[] { ".jpg", ".gif", ".png", ".bmp" };
                    bool Valid = false;
                    foreach (var v in allowedExts)
                    {
                        if (ext == v) Valid = true;
                    }

                    if (Valid)
                    {
                        string dateStr = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                        string fileUpload = dateStr + System.IO.Path.GetFileName(fileData.FileName);
                        filePath = fileUpload.Replace(" ", string.Empty);
                        string path = System.IO.Path.Combine(Server.MapPath("~/uploads/Banners/"), filePath);
                        fileData.SaveAs(path);

                    }

                    return filePath;
                }
                else { return filePath; }
            }
            else { return filePath; }
        }
    }
}
