/*
 * Handles the seller side of the site: saving monthly meal packages with their weekly rows,
 * uploading package and banner images with square thumbnails, saving seller registration steps,
 * showing the registration, meal and deal pages, and serving a paged meal list to a DataTables
 * grid. Most actions read the signed-in client from Session["ClientInfo"], and Registration and
 * SaveSellerAccInfo (when isReg is true) write a fresh Client back into it. The image uploads only
 * store files and return the generated file name as JSON. Package saving writes the package header
 * before its detail rows, because each detail row needs the header's PackageID.
 */
using DataTables.AspNet.Core;
using DataTables.AspNet.Mvc5;
using Entity;
using Facebook;
using Newtonsoft.Json.Linq;
using ServiceLink;
using ServiceLink.Facade;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using ValbeDex.Helpers;
using ValbeDex.Helpers.Filters;
using ValbeDex.Models;
using ValbeDex.ViewModel;
using Utilities;

namespace ValbeDex.Controllers
{
    public partial class SellerController : BaseController
    {
      
        /// <summary>
        /// Saves a package and its four weekly detail lists, then returns the package id as JSON.
        /// The PackageID decides the path: a value above zero updates the existing header, and zero
        /// or less inserts a new one. In both cases each detail row is then updated or inserted on
        /// its own.
        /// </summary>
        [HttpPost]
        public ActionResult SaveMonthlyPackage(MonthlyPackageViewModel obj)
        {

            try
            {
                
                PackageFacade packageFacade = new PackageFacade();
                // A missing session means no signed-in seller, so the action answers 401 before
                // anything is read or written.
                Client userSessionObject = (Client)Session["ClientInfo"];
                if (userSessionObject == null)
                {
                    return new HttpStatusCodeResult(401);
                }
                // Ownership check. The posted SellerID must equal the session profile and, for an
                // existing package, so must the stored package's SellerID. Example: the session
                // profile is 12 and the posted SellerID is 12, but stored package 5 belongs to
                // seller 9, so the result is 400. Any exception thrown by this lookup ends in the
                // catch block's 400.
                if (obj.Package.SellerID != userSessionObject.profileID || (obj.Package.PackageID > 0 && packageFacade.GetPackageByID(obj.Package.PackageID, Models.Utilities.getConnectionString()).SellerID != userSessionObject.profileID))
                {
                    return new HttpStatusCodeResult(400);
                }
               
                if (obj.Package.PackageID > 0)
                {
                    // The header is updated first, and the detail loops below stamp every row with
                    // this same PackageID.
                    packageFacade.UpdatePackage(obj.Package, Models.Utilities.getConnectionString());
                    // Week 1 rows. The week number comes from the list the row arrived in, which
                    // overwrites any posted Week value. Each non-null MealTimeNarray is joined
                    // with commas, so ["3","7"] becomes "3,7". A null array leaves the posted
                    // MealTimeN string as it is. A null week list makes foreach throw, and the
                    // request ends as a 400.
                    foreach (var i in obj.packageDetailWeek1)
                    {
                        i.Week = 1;
                        if(i.MealTime1array!=null) i.MealTime1 = String.Join(",", i.MealTime1array);
                        if (i.MealTime2array != null) i.MealTime2 = String.Join(",", i.MealTime2array);
                        if (i.MealTime3array != null) i.MealTime3 = String.Join(",", i.MealTime3array);
                        if (i.MealTime4array != null) i.MealTime4 = String.Join(",", i.MealTime4array);
                        if (i.MealTime5array != null) i.MealTime5 = String.Join(",", i.MealTime5array);
                        i.PackageID = obj.Package.PackageID;
                        // Rows that already have a PackageDetailID are updated in place. All
                        // others are inserted as new detail rows.
                        if (i.PackageDetailID > 0)
                        {

                            packageFacade.UpdatePackageDetail(i, Models.Utilities.getConnectionString());
                        }
                        else
                        {
                            packageFacade.InsertPackageDetail(i, Models.Utilities.getConnectionString());
                        }

                       
                    }
                    // Weeks 2 to 4 repeat the week 1 handling, with only the week number changed.
                    foreach (var i in obj.packageDetailWeek2)
                    {
                        i.Week = 2;
                        i.PackageID = obj.Package.PackageID;
                        if (i.MealTime1array != null) i.MealTime1 = String.Join(",", i.MealTime1array);
                        if (i.MealTime2array != null) i.MealTime2 = String.Join(",", i.MealTime2array);
                        if (i.MealTime3array != null) i.MealTime3 = String.Join(",", i.MealTime3array);
                        if (i.MealTime4array != null) i.MealTime4 = String.Join(",", i.MealTime4array);
                        if (i.MealTime5array != null) i.MealTime5 = String.Join(",", i.MealTime5array);
                        if (i.PackageDetailID > 0)
                        {
                            packageFacade.UpdatePackageDetail(i, Models.Utilities.getConnectionString());
                        }
                        else
                        {
                            packageFacade.InsertPackageDetail(i, Models.Utilities.getConnectionString());
                        }
                    }
                    foreach (var i in obj.packageDetailWeek3)
                    {
                        i.Week = 3;
                        i.PackageID = obj.Package.PackageID;
                        if (i.MealTime1array != null) i.MealTime1 = String.Join(",", i.MealTime1array);
                        if (i.MealTime2array != null) i.MealTime2 = String.Join(",", i.MealTime2array);
                        if (i.MealTime3array != null) i.MealTime3 = String.Join(",", i.MealTime3array);
                        if (i.MealTime4array != null) i.MealTime4 = String.Join(",", i.MealTime4array);
                        if (i.MealTime5array != null) i.MealTime5 = String.Join(",", i.MealTime5array);
                        if (i.PackageDetailID > 0)
                        {
                            packageFacade.UpdatePackageDetail(i, Models.Utilities.getConnectionString());
                        }
                        else
                        {
                            packageFacade.InsertPackageDetail(i, Models.Utilities.getConnectionString());
                        }
                    }
                    foreach (var i in obj.packageDetailWeek4)
                    {
                        i.Week = 4;
                        i.PackageID = obj.Package.PackageID;
                        if (i.MealTime1array != null) i.MealTime1 = String.Join(",", i.MealTime1array);
                        if (i.MealTime2array != null) i.MealTime2 = String.Join(",", i.MealTime2array);
                        if (i.MealTime3array != null) i.MealTime3 = String.Join(",", i.MealTime3array);
                        if (i.MealTime4array != null) i.MealTime4 = String.Join(",", i.MealTime4array);
                        if (i.MealTime5array != null) i.MealTime5 = String.Join(",", i.MealTime5array);
                        if (i.PackageDetailID > 0)
                        {
                            packageFacade.UpdatePackageDetail(i, Models.Utilities.getConnectionString());
                        }
                        else
                        {
                            packageFacade.InsertPackageDetail(i, Models.Utilities.getConnectionString());
                        }
                    }
                    
                        
                }
                else
                {
                    // The new header is inserted first, and its returned .Value becomes the
                    // PackageID for every detail row below. If that value is missing, reading it
                    // throws and the request ends as a 400.
                    obj.Package.PackageID = packageFacade.InsertPackage(obj.Package, Models.Utilities.getConnectionString()).Value;

                    // The same per-week handling as the update branch. Even for a new package, a
                    // row that carries a PackageDetailID above zero is updated rather than
                    // inserted.
                    foreach (var i in obj.packageDetailWeek1)
                    {
                        i.Week = 1;
                        i.PackageID = obj.Package.PackageID;
                        if (i.MealTime1array != null) i.MealTime1 = String.Join(",", i.MealTime1array);
                        if (i.MealTime2array != null) i.MealTime2 = String.Join(",", i.MealTime2array);
                        if (i.MealTime3array != null) i.MealTime3 = String.Join(",", i.MealTime3array);
                        if (i.MealTime4array != null) i.MealTime4 = String.Join(",", i.MealTime4array);
                        if (i.MealTime5array != null) i.MealTime5 = String.Join(",", i.MealTime5array);
                        if (i.PackageDetailID > 0)
                        {
                            packageFacade.UpdatePackageDetail(i, Models.Utilities.getConnectionString());
                        }
                        else
                        {
                            packageFacade.InsertPackageDetail(i, Models.Utilities.getConnectionString());
                        }
                    }
                    foreach (var i in obj.packageDetailWeek2)
                    { 
                        i.Week = 2;
                        i.PackageID = obj.Package.PackageID;
                        if (i.MealTime1array != null) i.MealTime1 = String.Join(",", i.MealTime1array);
                        if (i.MealTime2array != null) i.MealTime2 = String.Join(",", i.MealTime2array);
                        if (i.MealTime3array != null) i.MealTime3 = String.Join(",", i.MealTime3array);
                        if (i.MealTime4array != null) i.MealTime4 = String.Join(",", i.MealTime4array);
                        if (i.MealTime5array != null) i.MealTime5 = String.Join(",", i.MealTime5array);
                        if (i.PackageDetailID > 0)
                        {
                            packageFacade.UpdatePackageDetail(i, Models.Utilities.getConnectionString());
                        }
                        else
                        {
                            packageFacade.InsertPackageDetail(i, Models.Utilities.getConnectionString());
                        }
                    }
                    foreach (var i in obj.packageDetailWeek3)
                    {
                        i.Week = 3;
                        i.PackageID = obj.Package.PackageID;
                        if (i.MealTime1array != null) i.MealTime1 = String.Join(",", i.MealTime1array);
                        if (i.MealTime2array != null) i.MealTime2 = String.Join(",", i.MealTime2array);
                        if (i.MealTime3array != null) i.MealTime3 = String.Join(",", i.MealTime3array);
                        if (i.MealTime4array != null) i.MealTime4 = String.Join(",", i.MealTime4array);
                        if (i.MealTime5array != null) i.MealTime5 = String.Join(",", i.MealTime5array);
                        if (i.PackageDetailID > 0)
                        {
                            packageFacade.UpdatePackageDetail(i, Models.Utilities.getConnectionString());
                        }
                        else
                        {
                            packageFacade.InsertPackageDetail(i, Models.Utilities.getConnectionString());
                        }
                    }
                    foreach (var i in obj.packageDetailWeek4)
                    {
                        i.Week = 4;
                        i.PackageID = obj.Package.PackageID;
                        if (i.MealTime1array != null) i.MealTime1 = String.Join(",", i.MealTime1array);
                        if (i.MealTime2array != null) i.MealTime2 = String.Join(",", i.MealTime2array);
                        if (i.MealTime3array != null) i.MealTime3 = String.Join(",", i.MealTime3array);
                        if (i.MealTime4array != null) i.MealTime4 = String.Join(",", i.MealTime4array);
                        if (i.MealTime5array != null) i.MealTime5 = String.Join(",", i.MealTime5array);
                        if (i.PackageDetailID > 0)
                        {
                            packageFacade.UpdatePackageDetail(i, Models.Utilities.getConnectionString());
                        }
                        else
                        {
                            packageFacade.InsertPackageDetail(i, Models.Utilities.getConnectionString());
                        }
                    }
                   
                    
                }
                
                // For a new package this is the id just inserted, which the client needs for any
                // later save to take the update branch.
                return Json(obj.Package.PackageID);
            }
            catch (Exception ex)
            {
                // Every failure, including the null and ownership cases above, is reported as 400
                // with the exception message as the status description.
                return new HttpStatusCodeResult(400, ex.Message); 
            }

        }

        /// <summary>
        /// Stores the first posted file as a package image and writes 70 px and 200 px square
        /// thumbnails next to it. The stored name is returned as JSON. An empty string comes back
        /// when no file was posted, the file is empty, or the extension is not allowed.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult WeeklyPackageImage()
        {
            string fileName = string.Empty;
            if (Request.Files.Count > 0)
            {
                var file = Request.Files;
               

                HttpPostedFileBase attachment = file[0];
                if (attachment != null)
                    if (attachment.ContentLength > 0)
                    {

                        // Path.GetExtension takes only the last extension and ToLower makes the
                        // check case-insensitive. So "photo.PNG" passes as ".png", "a.png.txt" is
                        // rejected as ".txt", and a name with no extension gives "" and is
                        // rejected.
                        var extension = Path.GetExtension(attachment.FileName).ToLower();

                        string[] validImageFileExtension = { ".jpg", ".gif", ".png", ".bmp", ".jpeg" };
                        bool validImage = false;
                        foreach (var item in validImageFileExtension)
                        {
                            if (extension == item)
                                validImage = true;
                        }
                        if (validImage)
                        {
                            // The stored name is a 17-digit timestamp down to milliseconds,
                            // followed by the original file name. Spaces are stripped after
                            // prefixing, so "my photo.png" is stored as the timestamp followed by
                            // "myphoto.png".
                            string random = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                            var fileNameWithRandom = random + Path.GetFileName(attachment.FileName);
                            fileNameWithRandom = fileName = fileNameWithRandom.Replace(" ", string.Empty);
                            var path = Path.Combine(Server.MapPath("~/uploads/Package"), fileName);
                            // Only the two thumbnail folders are created here. This happens before
                            // saving so that CreateSquareThumb can write into them.
                            if (!Directory.Exists(Server.MapPath("~/uploads/Package/thumb-70/")))
                            {
                                Directory.CreateDirectory(Server.MapPath("~/uploads/Package/thumb-70/"));
                            }
                            if (!Directory.Exists(Server.MapPath("~/uploads/Package/thumb-200/")))
                            {
                                Directory.CreateDirectory(Server.MapPath("~/uploads/Package/thumb-200/"));
                            }

                            // The original must be on disk first, because both thumbnails are
                            // built by reading it back from the same folder under the same name.
                            attachment.SaveAs(path);
                            Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/Package/") + fileName, Server.MapPath("~/Uploads/Package/thumb-70/") + fileName, 70);
                            Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/Package/") + fileName, Server.MapPath("~/Uploads/Package/thumb-200/") + fileName, 200);
                        }
                   

                        // fileName is assigned only inside the validImage branch, so a rejected
                        // extension still returns an empty string here.
                        return Json(fileName);
                    }

                return Json(fileName);
            }
            else
                return Json(fileName);
        }
        /// <summary>
        /// Same flow as WeeklyPackageImage, but for banners. It writes one 600 px square thumbnail
        /// and accepts only .jpg, .gif, .png and .bmp, so a ".jpeg" file gets an empty name back.
        /// FolderID is not read anywhere in the body.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult UploadBanner(string FolderID)
        {
            string fileName = string.Empty;
            if (Request.Files.Count > 0)
            {
                var file = Request.Files;


                HttpPostedFileBase attachment = file[0];
                if (attachment != null)
                    if (attachment.ContentLength > 0)
                    {

                        var extension = Path.GetExtension(attachment.FileName).ToLower();

                        string[] validImageFileExtension = { ".jpg", ".gif", ".png", ".bmp" };
                        bool validImage = false;
                        foreach (var item in validImageFileExtension)
                        {
                            if (extension == item)
                                validImage = true;
                        }
                        if (validImage)
                        {
                            string random = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                            var fileNameWithRandom = random + Path.GetFileName(attachment.FileName);
                            fileNameWithRandom = fileName = fileNameWithRandom.Replace(" ", string.Empty);
                            var path = Path.Combine(Server.MapPath("~/uploads/Banners"), fileName);
                            if (!Directory.Exists(Server.MapPath("~/uploads/Banners/thumb-600/")))
                            {
                                Directory.CreateDirectory(Server.MapPath("~/uploads/Banners/thumb-600/"));
                            }
                            attachment.SaveAs(path);
                            // The thumbnail is read from the banner just saved, so this line must
                            // stay after SaveAs.
                            Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/Banners/") + fileName, Server.MapPath("~/Uploads/Banners/thumb-600/") + fileName, 600);
                        }


                        return Json(fileName);
                    }

                return Json(fileName);
            }
            else
                return Json(fileName);
        }
        /// <summary>
        /// Saves the seller's work details for the signed-in profile and returns { result } with
        /// the service's reply. The seller is always marked active. The registration email is sent
        /// only when isEditProfile is false, so editing an existing profile does not send it again.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public async Task<JsonResult> SaveSellerWorkInfo(Entity.Seller objSeller, bool isEditProfile)
        {

            string result = string.Empty;
            objSeller.isActive = true;
            try
            {

                // The profileID comes from the session, not from the posted form, so a posted
                // profileID is ignored. With no session, this dereference throws, the catch
                // swallows the exception, and the client receives an empty result.
                objSeller.profileID = ((Client)Session["ClientInfo"]).profileID;
                result = await ClientRegistration.AddEditSellerWorkInfo(objSeller);
                if (!isEditProfile)
                {
                    var sendEmail = SendSellerRegistrationEmail(objSeller.profile.phoneNumber, objSeller.profile.username, objSeller.profile.email);
                }
            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { result });
            // The length limit is raised to int.MaxValue so that a large result string still
            // serializes instead of failing on the serializer's default size limit.
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }
        /// <summary>
        /// Saves the seller's account details, then reloads the seller by profile id. When isReg is
        /// true, the session client is replaced with the reloaded profile and flagged as a seller.
        /// Later requests then see isSeller set without having to sign in again.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public async Task<JsonResult> SaveSellerAccInfo(Entity.Seller objSeller,bool isReg)
        {

            string result = string.Empty;
            Entity.ClientObject userSessionObject = new ClientObject();
            Entity.Seller seller = new Entity.Seller();
            Client userObject = new Client();
            objSeller.isActive = true;
            try
            {

                objSeller.profileID = ((Client)Session["ClientInfo"]).profileID;
                result = await ClientRegistration.AddEditSellerAccInfo(objSeller);
                // The seller is read back after the save so that the session receives the stored
                // profile rather than the posted one.
                seller = await ServiceLink.Seller.GetSellerByID(objSeller.profileID);
                if (isReg)
                {
                    userObject.profileID = seller.profileID;
                    userObject = seller.profile;
                    userObject.isSeller = true;
                    // The session entry is replaced only during registration. Outside
                    // registration, the session keeps its earlier Client object.
                    Session["ClientInfo"] = userObject;
                }
               

            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }
        /// <summary>
        /// Same flow as SaveSellerWorkInfo, but it calls AddEditSellerInfo. The profile id is taken
        /// from the session, exceptions are swallowed into an empty result, and the registration
        /// email is sent only when isEditProfile is false.
        /// </summary>
        public async Task<JsonResult> SaveSellerInfo(Entity.Seller objSeller, bool isEditProfile)
        {

            string result = string.Empty;
            objSeller.isActive = true;
            try
            {

                objSeller.profileID = ((Client)Session["ClientInfo"]).profileID;
                result = await ClientRegistration.AddEditSellerInfo(objSeller);
                if (!isEditProfile)
                {
                    var sendEmail = SendSellerRegistrationEmail(objSeller.profile.phoneNumber, objSeller.profile.username, objSeller.profile.email);
                }
            }
            catch (Exception ex)
            {

            }
            JsonResult jsonResult = Json(new { result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Decides between showing the registration form and sending the seller on to Index. It
        /// also rebuilds Session["ClientInfo"] from stored data. Only the session profile id is
        /// used, and the id argument is never read.
        /// </summary>
        public ActionResult Registration(string id)
        {
            Entity.Client userSessionObject = (Entity.Client)Session["ClientInfo"];
            if (userSessionObject == null)
            {
                return RedirectToAction("Index", "Home");
            }
            int Id = userSessionObject.profileID;
            Entity.Seller sel = new Entity.Seller();
            Client curClient = new Client();
            ViewBag.profileID = Id;
            try
            {

                // Missing seller or user records are replaced with empty objects, so a profile
                // that has not registered yet still reaches the checks below.
                Entity.Seller seller = new SellerFacade().GetSellerByID(Id, Models.Utilities.getConnectionString());
                if (seller == null)
                {
                    seller = new Entity.Seller();
                }
                seller.User = new UserFacade().GetUserByID(Id, Models.Utilities.getConnectionString());
                 if (seller.User == null) seller.User = new User();
                seller.address = new AddressFacade().GetaddressByID(Id, Models.Utilities.getConnectionString());
               

                // The session client is rebuilt from the stored profile, with the session's
                // profileID and the stored isSeller flag, and it replaces the previous session
                // object.
                curClient = seller.profile;
                curClient.profileID = Id;
                curClient.isSeller = seller.User.isSeller;
                if (seller.User.isSeller == true) ViewData["isSeller"] = true;
                Session["ClientInfo"] = curClient;


                // The form is shown when registrationStatusID is 6 or the user has no first name.
                // Example: status 3 with an empty first name shows the form, while status 3 with a
                // first name filled in redirects to Index.
                if (seller.registrationStatusID == 6 || string.IsNullOrEmpty(seller.User.firstName))
                {

                    ViewData["RegistrationPage"] = true;
                    return View();
                }
                else
                {
                    return RedirectToAction("Index");
                }

            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }
        /// <summary>
        /// Renders the meal list page for a signed-in client and redirects to the home page
        /// otherwise.
        /// </summary>
        public ActionResult  MealItems()
        {
            try
            {
                Client CurrentUser = new Client();
                if (Session["ClientInfo"] != null)
                {
                    CurrentUser = (Client)Session["ClientInfo"];
                }
                else
                {
                    return RedirectToAction("Index", "Home");
                }

                int CurProfileID = CurrentUser.profileID;
                // Unboxing a missing Session["regID"] to int throws. The catch below swallows it,
                // so the view still renders, but without regID, profileID or photo in ViewBag.
                ViewBag.regID = (int)Session["regID"];
                ViewBag.profileID = CurrentUser.profileID;
                ViewBag.photo = CurrentUser.profilePhoto;
            }
            catch(Exception ex)
            {

            }
            return View();

        }
        /// <summary>
        /// Same as MealItems, but it renders the deal list page. The same missing-regID case
        /// applies.
        /// </summary>
        public ActionResult DealItems()
        {
            try
            {
                Client CurrentUser = new Client();
                if (Session["ClientInfo"] != null)
                {
                    CurrentUser = (Client)Session["ClientInfo"];
                }
                else
                {
                    return RedirectToAction("Index", "Home");
                }

                int CurProfileID = CurrentUser.profileID;
                ViewBag.regID = (int)Session["regID"];
                ViewBag.profileID = CurrentUser.profileID;
                ViewBag.photo = CurrentUser.profilePhoto;
            }
            catch (Exception ex)
            {

            }
            return View();

        }
        /// <summary>
        /// Answers a DataTables server-side request with one page of the signed-in seller's meals.
        /// The paging, search text and at most one sort column are translated into a
        /// MealSearchModel.
        /// </summary>
        public async Task<ActionResult> GetMealItems(IDataTablesRequest request)
        {
            // This placeholder response is replaced once the meals load. The error path below
            // returns its own JSON and does not use it.
            DataTablesResponse response = DataTablesResponse.Create(request, "");
            try
            {
                Entity.Client userSessionObject = (Entity.Client)Session["ClientInfo"];
                if (userSessionObject == null)
                {
                    return RedirectToAction("index", "Home");
                }

                int profileID = userSessionObject.profileID;
                MealSearchModel MealSearch = new MealSearchModel();
                // DataTables sends a row offset, while the search uses a 1-based page number. For
                // example, Start 20 and Length 10 give page 3. A Length of 0 throws
                // DivideByZeroException, which takes the error path.
                MealSearch.PageNumber = (request.Start / request.Length) + 1;
                MealSearch.PageSize = request.Length;
                // The default order is mealID descending. It applies whenever no column sort is
                // sent or the sorted field is not one of the three cases below.
                MealSearch.SortColumn = "mealID";
                MealSearch.sellerID = profileID;
                MealSearch.SortDirection = SortingDirection.Descending;
                MealSearch.SearchedFilterText = request.Search.Value;
                // Only the first column carrying sort information is used. Its direction is mapped
                // onto the search model's own SortingDirection enum.
                DataTableSorting sortDetails = request.Columns.Where(x => x.Sort != null)
               .Select(y => new DataTableSorting { Direction = y.Sort.Direction == SortDirection.Ascending ? SortingDirection.Ascending : SortingDirection.Descending, Column = y.Field })
                .FirstOrDefault();
                if (sortDetails != null)
                {
                    // Only these three field names change the sort column. Each one maps to a
                    // fixed column string that is passed on as written, leading space included,
                    // and any other field keeps the default.
                    switch (sortDetails.Column)
                    {
                        case "title":
                            MealSearch.SortColumn = "" + " meal.Title";
                            MealSearch.SortDirection = sortDetails.Direction;
                            break;
                        case "description":
                            MealSearch.SortColumn = "" + " description";
                            MealSearch.SortDirection = sortDetails.Direction;
                            break;
                        case "isActive":
                            MealSearch.SortColumn = "" + " isActive";
                            MealSearch.SortDirection = sortDetails.Direction;
                            break;

                    }
                }

                 
                  List<Entity.Meal> MealList = await ServiceLink.Meal.GetAllSellerMeals(MealSearch);
                // The total and filtered counts both come from TotalRecords on the first row,
                // which assumes every row carries the overall count. An empty page reports 0 for
                // both.
                response = DataTablesResponse.Create(request, MealList.Count() > 0 ? MealList[0].TotalRecords : MealList.Count(), MealList.Count() > 0 ? MealList[0].TotalRecords : MealList.Count(), MealList);

            }
            catch (Exception ex)
            {
                // The exception is logged and returned as a serialized JSON string with Message
                // "ERROR" and the exception text, not as a DataTables response.
                Utilities.ExceptionHandler.ExceptionLog.SaveLog(ex);
                return Json(JObject.FromObject(new { Message = "ERROR", UserMessage = ex.Message }).ToString(), JsonRequestBehavior.AllowGet);
            }
            return new DataTablesJsonResult(response, JsonRequestBehavior.AllowGet);
        }

    }
}
