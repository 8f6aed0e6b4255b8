/*
 * Serves the admin-user pages of an ASP.NET MVC site: the admin panel view, a server-side paged
 * DataTables list of admins, and JSON endpoints to read, delete, activate, create and update
 * admins and to upload profile pictures. Every action that needs the signed-in admin reads the
 * User object stored in Session["UserInfo"]. It uses that object's profileID as the acting admin's
 * ID and its first and last name as the acting admin's name, and passes both to the
 * ServiceLink.Admin calls. Most JSON actions catch service exceptions and return whatever default
 * value they started with.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Utilities;
using DataTables.AspNet.Mvc5;
using DataTables.AspNet.Core;
using System.IO;

namespace ValbeDex.Controllers.Admin
{
    public class AdminUserController : Controller
    {
        #region Admin Panel
        /// <summary>
        /// Shows the panel only when a User is in Session["UserInfo"]; without one the request is
        /// redirected to Home/Index before any ViewBag value is set.
        /// </summary>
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

            // The view reads the name, the photo and the whole User object from ViewBag, so all
            // three must be set before View is returned.
            ViewBag.name = userInfo.username;
            ViewBag.photo = userInfo.profilePhoto;
            ViewBag.userInfo = userInfo;
            return View("Index");
        }

        /// <summary>
        /// Get ALL Users using Datatable
        /// </summary>
        /// <param name="request"></param>
        /// <param name="searchText"></param>
        /// <returns></returns>
        public async Task<ActionResult> GetAllAdmins(IDataTablesRequest request, string searchText)
        {
            var response = DataTablesResponse.Create(request, "");
            try
            {
                AdminSearchModel Search = new AdminSearchModel();
                // DataTables sends a row offset and a page size, and the service expects a 1-based
                // page number; for example Start 20 and Length 10 give page 3. A Length of 0
                // throws a divide-by-zero here, which the catch below turns into the error JSON.
                Search.PageNumber = (request.Start / request.Length) + 1;
                Search.PageSize = request.Length;
                // Default sort, used when the grid sends no sort column or sorts on a column the
                // switch below does not list.
                Search.SortColumn = "username";
                Search.SearchedFilterText = request.Search.Value;

                // Only the first column that carries a sort is used; any further sort columns from
                // a multi-column sort are ignored.
                var sortDetails = request.Columns.Where(x => x.Sort != null).Select(y => new DataTableSorting { Direction = y.Sort.Direction == SortDirection.Ascending ? SortingDirection.Ascending : SortingDirection.Descending, Column = y.Field }).FirstOrDefault();

                if (sortDetails != null)
                {
                    // Only these three field names change the sort. For any other field both
                    // SortColumn and SortDirection keep their defaults, so the direction the
                    // client asked for is dropped too.
                    switch (sortDetails.Column)
                    {
                        case "username":
                            Search.SortColumn = " username";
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
                    }
                }

                var userList = await ServiceLink.Admin.GetAllAdmin(Search);
                // Every row carries the full match count in TotalRecords, so the first row
                // supplies both the total and the filtered count. An empty page reports 0 for
                // both.
                response = DataTablesResponse.Create(request, userList.Count() > 0 ? userList[0].TotalRecords : userList.Count(), userList.Count() > 0 ? userList[0].TotalRecords : userList.Count(), userList);
            }
            catch (Exception ex)
            {
                Utilities.ExceptionHandler.ExceptionLog.SaveLog(ex);
                // On failure the client gets a JSON string holding an ERROR message, not a
                // DataTables response, so the grid has to handle that shape itself.
                return Json(JObject.FromObject(new { ERROR = ex.Message }).ToString(), JsonRequestBehavior.AllowGet); ;
            }

            return new DataTablesJsonResult(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Get Admin By ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<JsonResult> GetAdmin(string id)
        {
            // The id is parsed before the try, so a non-numeric id throws out of the action
            // instead of returning the empty Profile.
            int ID = int.Parse(id);
            Profile obj = new Profile();
            try
            {
                // If the lookup or the decryption throws, the empty Profile created above is
                // returned with no error marker.
                obj = await ServiceLink.Admin.GetUserByID(ID);
                // The stored password goes through Encryption.passwordDecrypt before the profile
                // is serialized into the response.
                obj.password = Encryption.passwordDecrypt(obj.password);
            }
            catch (Exception ex)
            {
            }
            JsonResult jsonResult = Json(new { Result = obj });
            // Lifts the serializer's length limit so that large payloads, such as profiles
            // carrying photo data, are not rejected.
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Delete Admin By ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<JsonResult> DeleteAdmin(string id)
        {
            string result = string.Empty;
            int profileID = int.Parse(id);
            // Without a session the acting-admin ID sent to the service stays 0.
            int AdminID = 0;

            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                AdminID = userInfo.profileID;
            }

            try
            {
                // Any exception leaves result as an empty string, which is what the client
                // receives.
                result = await ServiceLink.Admin.DeleteAdmin(profileID, AdminID);
            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { Result = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Mark Admin Active
        /// </summary>
        /// <param name="id"></param>
        /// <param name="isActive"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<JsonResult> MarkActiveAdmin(string id, bool isActive)
        {
            string result = string.Empty;
            int ID = int.Parse(id);

            int AdminID = 0;

            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                AdminID = userInfo.profileID;
            }

            try
            {
                // The service receives the target ID, the new flag and the acting admin's ID (0
                // without a session); a failure returns an empty Result.
                result = await ServiceLink.Admin.MarkAdminActive(ID, isActive, AdminID);
            }
            catch (Exception ex)
            {

            }

            JsonResult jsonResult = Json(new { Result = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Create Admin
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<JsonResult> Create(Entity.User obj)
        {
            string result = string.Empty;
            string adminName = string.Empty;
            string extProfile = string.Empty;

            // The password is encrypted before the session check and the service call, so the
            // service never receives the plain text; new admins are always created active.
            obj.password = Encryption.GetEncryptedStringOld(obj.password, false);
            obj.isActive = true;
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                obj.modifiedBy = userInfo.profileID;
                // The acting admin's display name is "first last"; without a session it stays
                // empty and modifiedBy is left as bound from the request.
                adminName = userInfo.firstName + " " + userInfo.lastName;
            }


            try
            {
                result = await ServiceLink.Admin.AddEditAdmin(obj, adminName);
            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { Result = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        ///  Update User Profile
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<JsonResult> UpdateUserProfile(Entity.User obj)
        {
            string result = string.Empty;
            string adminName = string.Empty;
            string extProfile = string.Empty;
            // The update always marks the profile active, whatever the client sent.
            obj.isActive = true;
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                obj.modifiedBy = userInfo.profileID;
                adminName = userInfo.firstName + " " + userInfo.lastName;
                // The session copy is updated before the service call, so the header photo changes
                // even if the update then fails. An empty photo field keeps the current one.
                if (!string.IsNullOrEmpty(obj.profilePhoto))
                    userInfo.profilePhoto = obj.profilePhoto;

                Session["UserInfo"] = userInfo;
            }


            try
            {
                result = await ServiceLink.Admin.UpdateUserProfile(obj, adminName);
            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { Result = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Upload Profile Image
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult UploadProfilePic(string FolderID)
        {
            string fileName = string.Empty;
            // Only the first posted file is handled. The action returns an empty name when no
            // file, an empty file or a disallowed extension arrives, and returns the saved file
            // name otherwise.
            if (Request.Files.Count > 0)
            {

                var file = Request.Files[0];

                if (file != null)
                {
                    if (file.ContentLength > 0)
                    {
                        // The extension is lower-cased first, so ".PNG" passes the check against
                        // the four allowed extensions.
                        var ext = Path.GetExtension(file.FileName).ToLower();
                        string[] arrExt = { ".jpg", ".gif", ".png", ".bmp" };
                        Boolean isValidExt = false;
                        foreach (var extension in arrExt)
                        {
                            if (ext == extension)
                                isValidExt = true;
                        }
                        if (isValidExt)
                        {
                            // A 17-digit timestamp down to the millisecond is put in front of the
                            // original name and spaces are removed; for example, "my pic.png"
                            // becomes those 17 digits followed by "mypic.png".
                            var uniqueName = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                            uniqueName = uniqueName + Path.GetFileName(file.FileName);
                            fileName = uniqueName.Replace(" ", string.Empty);
                            string path = System.IO.Path.Combine(Server.MapPath("~/uploads/ProfilePictures"), fileName);
                           
                            // Creating a thumbnail folder also creates the missing ProfilePictures
                            // parent folder, which SaveAs below needs.
                            if (!Directory.Exists(Server.MapPath("~/uploads/ProfilePictures/thumb-70/")))
                            {
                                Directory.CreateDirectory(Server.MapPath("~/uploads/ProfilePictures/thumb-70/"));
                            }
                            if (!Directory.Exists(Server.MapPath("~/uploads/ProfilePictures/thumb-200/")))
                            {
                                Directory.CreateDirectory(Server.MapPath("~/uploads/ProfilePictures/thumb-200/"));
                            }
                            file.SaveAs(path);

                            // Square thumbnails of 70 and 200 pixels are made from the saved
                            // original, under the same file name in their size folders.
                            Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/ProfilePictures/") + fileName, Server.MapPath("~/Uploads/ProfilePictures/thumb-70/") + fileName, 70);
                            Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/ProfilePictures/") + fileName, Server.MapPath("~/Uploads/ProfilePictures/thumb-200/") + fileName, 200);
                        }

                        // Returns only the generated file name, which the client then sends in
                        // profilePhoto on the profile update.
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
    }
}
