/*
 * Serves the seller pages: the featured-user view, logo upload, the feature-request grid and its
 * status changes, registration emails, and meal and deal maintenance. Most actions take the
 * signed-in Client from Session["ClientInfo"], hand the real work to ServiceLink calls and return
 * JSON shaped as { data = ... } with MaxJsonLength raised to int.MaxValue so large objects still
 * serialize. UploadLogo writes Session["logo"], which FeaturedUser later copies into ViewBag. The
 * meal and deal toggles first load the stored record and call the update only when its profileID
 * matches the acting profile, answering "0" otherwise.
 */
using DataTables.AspNet.Core;
using DataTables.AspNet.Mvc5;
using Entity;
using Facebook;
using Newtonsoft.Json.Linq;
using ServiceLink;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Utilities;
using ValbeDex.Helpers.Filters;
using ValbeDex.Models;
using System.Net.Http;
using System.Net.Http.Headers;
using ValbeDex.Helpers;

namespace ValbeDex.Controllers
{
    public partial class SellerController : BaseController
    {
        #region Featured User

        /// <summary>
        /// Copies the session's profile, logo, rate, currency and registration id into ViewBag for
        /// the view, or sends a visitor with no Client in session to the home page.
        /// </summary>
        public ActionResult FeaturedUser()
        {
            try
            {

                Client userInfo = (Client)Session["ClientInfo"];
                if (userInfo == null)
                {
                    return RedirectToAction("index", "Home");
                }
                int ProfileID = userInfo.profileID;
                string folderid = (string)Session["FolderID"];
                string logo = (string)Session["logo"];
                // Unboxing a missing session value to int throws here. The catch below absorbs it,
                // so the view still renders with only the ViewBag entries set before the failure.
                int seller_id = (int)Session["SellerID"];

                string rate = (string)Session["rate"];
                string currency = (string)Session["currency"];
                int regID = (int)Session["regID"];
                ViewBag.regID = regID;
                ViewBag.profileID = ProfileID;
                ViewBag.photo = userInfo.profilePhoto;
                ViewBag.username = userInfo.username;
                ViewBag.logo = logo;
                ViewBag.rate = rate;
                ViewBag.currency = currency;
            }
            catch (Exception ex) { }
            return View();
        }


        /// <summary>
        /// Takes only the first posted file, checks its extension against the allowed image types,
        /// saves it under ~/uploads/banners, records it as the profile's logo and builds a square
        /// thumbnail. Returns the stored filename as JSON, or an empty string when there is no
        /// file, the file is empty or the extension is rejected.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public async Task<ActionResult> UploadLogo(string profileID)
        {
            string filename = string.Empty;
            try
            {
                Client userInfo = (Client)Session["ClientInfo"];
                if (userInfo == null)
                {
                    return RedirectToAction("index", "Home");
                }
                if (Request.Files.Count > 0)
                {
                    var files = Request.Files;
                    HttpPostedFileBase fileData = files[0];
                    if (fileData != null)
                    {
                        if (fileData.ContentLength > 0)
                        {
                            // Lower-casing makes the check below case-insensitive, so "LOGO.PNG"
                            // passes as ".png".
                            var extension = Path.GetExtension(fileData.FileName).ToLower();

                            string[] filetypes = { ".jpg", ".gif", ".png", ".bmp" };

                            bool acceptableFile = false;

                            foreach (string type in filetypes)
                            {
                                if (extension == type)
                                    acceptableFile = true;

                            }
                            if (acceptableFile)
                            {

                                // The 17-digit millisecond timestamp prefix keeps repeat uploads
                                // of the same name apart. For example, "my logo.png" is stored as
                                // the timestamp followed by "mylogo.png" once spaces are stripped
                                // below.
                                var TimeStamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                                string fileName = TimeStamp + Path.GetFileName(fileData.FileName);

                                filename = fileName.Replace(" ", string.Empty);

                                var tempPath = Path.Combine(Server.MapPath("~/uploads/banners"), filename);
                                // Directory.CreateDirectory also creates any missing parent
                                // directories, so this makes sure the banners folder exists before
                                // SaveAs writes into it.
                                if (!Directory.Exists(Server.MapPath("~/uploads/banners/thumb-32/")))
                                {
                                    Directory.CreateDirectory(Server.MapPath("~/uploads/banners/thumb-32/"));
                                }

                                fileData.SaveAs(tempPath);


                                // The new filename is saved for the profile before the session
                                // copy is updated, so FeaturedUser shows the new logo on the next
                                // request.
                                var result = await ServiceLink.Seller.UpdateLogo(userInfo.profileID, filename);
                                Session["logo"] = filename;
                                // Builds a square thumbnail of the saved image in thumb-32 under
                                // the same filename, passing 70 as the size argument.
                                Utilities.Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/banners/") + filename, Server.MapPath("~/Uploads/banners/thumb-32/") + filename, 70);

                            }


                            return Json(filename);
                        }

                    }
                    return Json(filename);
                }
            }
            catch (Exception ex)
            {
                // Any failure during upload, saving or the service call becomes an HTTP 400
                // carrying the exception message.
                return new HttpStatusCodeResult(400, ex.Message);
            }
            // Reached when the request carries no files, in which case filename is still empty.
            return Json(filename);
        }

        /// <summary>
        /// Server-side DataTables source for the seller's feature requests. It turns the grid's
        /// paging, search and sort state into a SellerSearchModel and always queries with the
        /// session profile's id.
        /// </summary>
        public async Task<ActionResult> GetFeatureRequest(IDataTablesRequest request, string profileID)
        {
            var response = DataTablesResponse.Create(request, "");
            try
            {
                Client userInfo = (Client)Session["ClientInfo"];
                if (userInfo == null)
                {
                    return RedirectToAction("index", "Home");
                }
                SellerSearchModel featureRequestSearch = new SellerSearchModel();
                // DataTables sends a row offset, but the service wants a 1-based page number.
                // Start 20 with Length 10 gives page 3. A Length of 0 throws
                // DivideByZeroException, which the catch turns into the error JSON.
                featureRequestSearch.PageNumber = (request.Start / request.Length) + 1;
                featureRequestSearch.PageSize = request.Length;
                featureRequestSearch.SortColumn = "featureRequestID";
                featureRequestSearch.SearchedFilterText = request.Search.Value;

                int ID = userInfo.profileID;

                // Only the first column that carries a sort is used, and the DataTables direction
                // is mapped onto the service's SortingDirection.
                DataTableSorting sortDetails = request.Columns
                                              .Where(x => x.Sort != null)
                                              .Select(y => new DataTableSorting { Direction = y.Sort.Direction == DataTables.AspNet.Core.SortDirection.Ascending ? SortingDirection.Ascending : SortingDirection.Descending, Column = y.Field })
                                              .FirstOrDefault();

                // Only the featureRequestID column is recognized. Sorting on any other column
                // keeps the default SortColumn and leaves SortDirection as constructed.
                if (sortDetails != null)
                {
                    switch (sortDetails.Column)
                    {
                        case "featureRequestID":
                            {
                                featureRequestSearch.SortColumn = " featureRequestID";
                                featureRequestSearch.SortDirection = sortDetails.Direction;
                                break;
                            }

                    }
                }

                List<FeatureRequest> featureRequestList = await ServiceLink.FeaturedUser.GetSellerFeature(featureRequestSearch, ID);
                // Every returned row carries the overall total, so the first row's TotalRecords
                // supplies both the total and filtered counts. An empty page reports 0 for both.
                response = DataTablesResponse.Create(request, featureRequestList.Count() > 0 ? featureRequestList[0].TotalRecords : featureRequestList.Count(), featureRequestList.Count() > 0 ? featureRequestList[0].TotalRecords : featureRequestList.Count(), featureRequestList);
            }
            catch (Exception ex)
            {
                Utilities.ExceptionHandler.ExceptionLog.SaveLog(ex);

                // On failure the error is logged, and the client gets a JSON string holding an
                // ERROR property in place of the grid payload.
                return Json(JObject.FromObject(new { ERROR = ex.Message }).ToString(), JsonRequestBehavior.AllowGet);
            }

            return new DataTablesJsonResult(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Forwards the status id, request id and paid flag to the service and returns its reply.
        /// If the call throws, data is an empty string.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> ChangeFeatureReqStatus(int statusID, int requestID, bool payed)
        {
            string result = string.Empty;
            try
            {
                result = await ServiceLink.FeaturedUser.ChangeFeatureReqStatus(statusID, requestID, payed);
            }
            catch (Exception ex)
            {

            }

            var jsonResult = Json(new { data = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// startDate and endDate arrive as DateTime tick counts (100-nanosecond units since
        /// 0001-01-01), so "0" becomes DateTime.MinValue.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> AddFeatureRequest(int profileID, string startDate, string endDate, string note,string amount)
        {
            string result = string.Empty;
            
            // Parsing sits outside the try, so a non-numeric or missing date makes the action
            // itself fail instead of returning an empty result.
            DateTime sDate = new DateTime(long.Parse(startDate));
            DateTime eDate = new DateTime(long.Parse(endDate));

            try
            {
                result = await ServiceLink.FeaturedUser.AddFeatureRequest(profileID, sDate, eDate, note, amount);
            }
            catch (Exception ex)
            {

            }

            var jsonResult = Json(new { data = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        #endregion





        #region Emails
        /// <summary>
        /// Loads the seller registration HTML template, fills its placeholders with the applicant's
        /// name, email, phone and the site's base URL, and hands the result to Email.AsyncSendEmail
        /// addressed to the applicant. Exceptions from reading the file or sending are rethrown to
        /// the caller.
        /// </summary>
        public bool SendSellerRegistrationEmail(string phone, string name, string email)
        {
            bool b = false;
            string mailContent = "";
            string templateFilePath = Server.MapPath("~/App_Data/EmailTemplates/registered-seller.html");

            try
            {
                StreamReader sr = new StreamReader(templateFilePath);
                mailContent = sr.ReadToEnd();
                sr.Close();
                System.Uri uri = HttpContext.Request.Url;
                string url = uri.Scheme + "://" + uri.Host + ":" + uri.Port;

                mailContent = mailContent.Replace("[Name]", name);
                mailContent = mailContent.Replace("[emailID]", email);
                mailContent = mailContent.Replace("[phoneNumber]", phone);
                mailContent = mailContent.Replace("[MoveToAllano]", url);


                bool b2 = Email.AsyncSendEmail(email, "no-reply@mealshop.example", "Allano Seller Registeration Application - Completed", mailContent, true, 2);
            }

            catch (Exception ex)
            {
                throw ex;
            }
            return b;
        }
        /// <summary>
        /// Same flow as the seller email but with the buyer template. Only the email, phone and
        /// base-URL placeholders are replaced.
        /// </summary>
        public bool SendBuyerRegistrationEmail(string phone, string name, string email)
        {
            bool b = false;
            string mailContent = "";
            string templateFilePath = Server.MapPath("~/App_Data/EmailTemplates/registered-buyer.html");

            try
            {
                StreamReader sr = new StreamReader(templateFilePath);
                mailContent = sr.ReadToEnd();
                sr.Close();
                System.Uri uri = HttpContext.Request.Url;
                string url = uri.Scheme + "://" + uri.Host + ":" + uri.Port;

                mailContent = mailContent.Replace("[emailID]", email);
                mailContent = mailContent.Replace("[phoneNumber]", phone);
                mailContent = mailContent.Replace("[MoveToAllano]", url);


                bool b2 = Email.AsyncSendEmail(email, "no-reply@mealshop.example", "Allano Buyer Registration : Completed ", mailContent, true, 2);
            }

            catch (Exception ex)
            {
                throw ex;
            }
            return b;
        }
        #endregion

        #region Meals
        /// <summary>
        /// Returns the meal with the given id. id is parsed outside the try, so a non-numeric id
        /// fails the action. If the service throws, data is a newly constructed, empty Meal.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetMeal(string id)
        {
            int MealID = int.Parse(id);
            Entity.Meal obj = new Entity.Meal();

            try
            {
                obj = await ServiceLink.Meal.GetMealByID(MealID);
            }
            catch (Exception ex)
            {

            }

            var jsonResult = Json(new { data = obj });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }


        /// <summary>
        /// Saves a new or edited meal. Before the call, it reconciles the posted gallery items and
        /// meal type ids against the lists bound onto obj, so the service receives additions,
        /// deletion flags and nothing for unchanged entries.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> AddNewMeal(Entity.Meal obj, List<Gallery> gallery)
        {
            Client userInfo = (Client)Session["ClientInfo"];
            // Rejects with "0" when there is no session or when an existing meal belongs to
            // another profile. A null mealID makes the lifted comparison "> 0" false, so .Value is
            // only reached for a real id.
            if (userInfo == null || (obj.mealID > 0 && (await ServiceLink.Meal.GetMealByID(obj.mealID.Value)).profileID != userInfo.profileID))
            {
                return Json(new { data = "0" });
            }
            // Owner and modifier always come from the session, overriding whatever the form
            // posted.
            obj.modifiedBy = userInfo.profileID;
            obj.profileID = userInfo.profileID;

            #region Multiple Item Handling
            // Each posted item is matched on filename and galleryID. An unmatched item is added
            // unless flagged deleted. A match whose deletion flag differs marks every entry with
            // that galleryID deleted. An unchanged match is removed so it is not resent.
            if (gallery != null)
            {
                foreach (var item in gallery)
                {
                    if (obj.galleryItemList != null)
                    {
                        if (obj.galleryItemList.Count > 0)
                        {
                            bool ItemExists = obj.galleryItemList.Any(x => x.filename == item.filename && x.galleryID == item.galleryID);

                            if (!ItemExists)
                            {
                                if (item.isDeleted == false)
                                    obj.galleryItemList.Add(item);
                            }
                            else
                            {
                                bool ItemModified = obj.galleryItemList.Any(x => x.isDeleted != item.isDeleted && x.galleryID == item.galleryID);
                                if (ItemModified)
                                {
                                    foreach (Gallery g in obj.galleryItemList.Where(u => u.galleryID == item.galleryID))
                                    {
                                        g.isDeleted = true;
                                    }
                                }
                                else
                                {
                                    // SingleOrDefault throws if two entries share a galleryID.
                                    // This code is outside the try, so the action fails.
                                    Gallery itemToRemove = obj.galleryItemList.SingleOrDefault(r => r.galleryID == item.galleryID);
                                    if (itemToRemove != null)
                                        obj.galleryItemList.Remove(itemToRemove);
                                }
                            }
                        }
                        else
                        {
                            // An empty or missing list is replaced with a fresh one. A deleted
                            // item is not added, so the list may stay empty for the next posted
                            // item.
                            obj.galleryItemList = new List<Gallery>();
                            if (item.isDeleted == false)
                                obj.galleryItemList.Add(item);

                        }
                    }
                    else
                    {
                        obj.galleryItemList = new List<Gallery>();
                        if (item.isDeleted == false)
                            obj.galleryItemList.Add(item);
                    }
                }
            }
            else
            {
                // With no posted gallery, the meal is sent with no gallery list at all.
                obj.galleryItemList = null;
            }


            //Meal Type Item Start Here

            if (!string.IsNullOrEmpty(obj.mealTypeID))
            {

                // mealTypeID is a comma-separated id list, so "2,5" becomes [2, 5]. A non-numeric
                // entry throws FormatException outside the try.
                int[] mealType = obj.mealTypeID.Split(',').Select(n => Convert.ToInt32(n)).ToArray();
                // Existing types that are no longer selected are flagged deleted rather than
                // dropped.
                if (obj.MealTypesList != null)
                {
                    foreach (MealItemTypes mealItemType in obj.MealTypesList)
                    {
                        bool ItemExists = mealType.Any(x => x == mealItemType.typeID);

                        if (!ItemExists)
                            mealItemType.isDeleted = true;
                    }
                }


                // Newly selected types are appended as active, and types that were already present
                // are removed as unchanged. Starting from types 2 and 3 with "2,5" selected, 3 is
                // flagged deleted, 2 is removed and 5 is added.
                foreach (int type in mealType)
                {

                    if (obj.MealTypesList != null)
                    {
                        bool ItemExists = obj.MealTypesList.Any(x => x.typeID == type);

                        if (!ItemExists)
                        {
                            MealItemTypes newType = new MealItemTypes();
                            newType.typeID = type;
                            newType.mealID = obj.mealID;
                            newType.isDeleted = false;
                            newType.isActive = true;
                            obj.MealTypesList.Add(newType);

                        }
                        else
                        {
                            MealItemTypes itemToRemove = obj.MealTypesList.SingleOrDefault(r => r.typeID == type);
                            if (itemToRemove != null)
                                obj.MealTypesList.Remove(itemToRemove);
                        }
                    }
                    else
                    {
                        // The first selected type creates the list. Later iterations then see it
                        // as non-null and take the branch above.
                        obj.MealTypesList = new List<MealItemTypes>();
                        MealItemTypes newType = new MealItemTypes();
                        newType.typeID = type;
                        newType.mealID = obj.mealID;
                        newType.isDeleted = false;
                        newType.isActive = true;
                        obj.MealTypesList.Add(newType);

                    }
                }
            }
            else
            {
                // An empty selection flags every existing type as deleted.
                if (obj.MealTypesList != null)
                {
                    foreach (MealItemTypes mealItemType in obj.MealTypesList)
                    {
                        mealItemType.isDeleted = true;
                    }
                }
            }

            string result = string.Empty;

            //Meal Type Item End Here

            #endregion

            try
            {
                // A service failure is sent back as its message text in data, so callers must tell
                // it apart from a normal reply.
                result = await ServiceLink.Meal.AddEditMeal(obj);
            }
            catch (Exception ex)
            {
                result = ex.Message;
            }

            var jsonResult = Json(new { data = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        //Mark Meal As Active/Inactive
        [HttpPost]
        public async Task<JsonResult> MarkActiveMeal(string id, bool isActive)
        {
            // Sets the meal's active flag. modifiedBy comes from the session when one exists and
            // keeps its default otherwise, and it must equal the stored meal's profileID for the
            // update to run.
            string result = string.Empty;
            int MealID = int.Parse(id);
            Entity.Meal obj = new Entity.Meal();

            if (Session["ClientInfo"] != null)
            {
                Client userInfo = (Client)Session["ClientInfo"];
                obj.modifiedBy = userInfo.profileID;
            }
            obj.mealID = MealID;
            obj.isActive = isActive;
            try
            {
                // The ownership lookup and the update happen in one expression. A mismatch yields
                // "0", while a thrown exception leaves result empty.
                result = (await ServiceLink.Meal.GetMealByID(MealID)).profileID == obj.modifiedBy ? await ServiceLink.Meal.MarkMealActive(obj) : "0";
            }
            catch (Exception ex)
            {

            }

            var jsonResult = Json(new { data = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        //Mark Meal As Featured/UnFeatured
        [HttpPost]
        public async Task<JsonResult> MarkFeatureMeal(string id, bool isActive)
        {
            // Same owner-checked flow as MarkActiveMeal, but the isActive parameter is written to
            // isFeature and sent to the featured update.
            string result = string.Empty;
            int MealID = int.Parse(id);
            Entity.Meal obj = new Entity.Meal();

            if (Session["ClientInfo"] != null)
            {
                Client userInfo = (Client)Session["ClientInfo"];
                obj.modifiedBy = userInfo.profileID;
            }
            obj.mealID = MealID;
            obj.isFeature = isActive;
            try
            {
                result = (await ServiceLink.Meal.GetMealByID(MealID)).profileID == obj.modifiedBy ? await ServiceLink.Meal.MarkMealFeatured(obj) : "0";
            }
            catch (Exception ex)
            {

            }

            var jsonResult = Json(new { data = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }
        //Mark Meal As Speciality UNSpeciality
        [HttpPost]
        public async Task<JsonResult> MarkSpecialityMeal(string id, bool isActive)
        {
            // Same owner-checked flow again, with isActive written to isSpeciality.
            string result = string.Empty;
            int MealID = int.Parse(id);
            Entity.Meal obj = new Entity.Meal();

            if (Session["ClientInfo"] != null)
            {
                Client userInfo = (Client)Session["ClientInfo"];
                obj.modifiedBy = userInfo.profileID;
            }
            obj.mealID = MealID;
            obj.isSpeciality = isActive;
            try
            {
                result = (await ServiceLink.Meal.GetMealByID(MealID)).profileID == obj.modifiedBy ? await ServiceLink.Meal.MarkMealSpeciality(obj) : "0";
            }
            catch (Exception ex)
            {

            }

            var jsonResult = Json(new { data = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }
        #endregion

        #region deals

        [HttpPost]
        public async Task<JsonResult> GetDeal(string id)
        {
            // Returns the deal with the given id, or a newly constructed Deal if the service
            // throws. A non-numeric id fails before the try.
            int DealID = int.Parse(id);
            Entity.Deal obj = new Entity.Deal();

            try
            {
                obj = await ServiceLink.Deal.GetDealByID(DealID);
            }
            catch (Exception ex)
            {

            }

            var jsonResult = Json(new { data = obj });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        [HttpPost]
        public async Task<JsonResult> GetDealItemByID(string id)
        {
            // Returns the items of the given deal as a list, which stays empty if the service
            // throws.
            int DealID = int.Parse(id);
            List<DealItem> obj = new List<DealItem>();

            try
            {
                obj = await ServiceLink.Deal.GetDealItemByID(DealID);
            }
            catch (Exception ex)
            {

            }

            var jsonResult = Json(new { data = obj });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        [HttpPost]
        public async Task<JsonResult> MarkActiveDeal(string id, bool isActive)
        {
            // Without a session, ClientInfo remains a new Client, so the owner comparison below
            // runs against that default profileID.
            string result = string.Empty;
            int DealID = int.Parse(id);
            Entity.Deal obj = new Entity.Deal();

            Client ClientInfo = new Client();

            if (Session["ClientInfo"] != null)
            {
                ClientInfo = (Client)Session["ClientInfo"];
                obj.modifiedBy = ClientInfo.profileID;
            }
            obj.dealID = DealID;
            obj.isActive = isActive;
            try
            {
                // Updates the deal's active flag only when the stored deal's owner equals the
                // acting profile, and answers "0" otherwise.
                result = (await ServiceLink.Deal.GetDealByID(DealID)).profileID == ClientInfo.profileID ? await ServiceLink.Deal.MarkDealActive(obj) : "0";
            }
            catch (Exception ex)
            {

            }

            var jsonResult = Json(new { data = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        #endregion
    }
}
