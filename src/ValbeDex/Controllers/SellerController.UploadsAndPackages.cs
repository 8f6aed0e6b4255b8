/*
 * Handles seller-side requests: image uploads, password change, order status changes,
 * notifications, and weekly and monthly meal packages. Each upload action keeps the first posted
 * image if its extension is allowed, saves it under a timestamped name in its own folder with 70
 * and 200 pixel square thumbnails, and returns that name as JSON. Most other actions first read
 * the signed-in Client from Session["ClientInfo"], return 401 when it is missing, and pass
 * client.profileID to the facades along with a connection string fetched for each call. Any
 * exception is turned into a 400 result, mostly carrying the exception message.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Entity;
using ServiceLink.Facade;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Owin.Security;
using System.IO;
using Utilities;
using ValbeDex.Models;
using ValbeDex.ViewModel.Login;
using ValbeDex.Helpers.Filters;
using ValbeDex.ViewModel;

namespace ValbeDex.Controllers
{
    public partial class SellerController : BaseController
    {
        #region Picture Save
        /// <summary>
        /// Handles a profile picture upload and returns the stored file name as JSON, or an empty
        /// string when nothing was stored. That happens when no file was posted, the first file is
        /// empty, or its extension is not in the allowed list. FolderID is accepted but the target
        /// folder is always ProfilePictures.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult UploadProfilePic(string FolderID)
        {
            string fileName = string.Empty;
            if (Request.Files.Count > 0)
            {
                HttpFileCollectionBase files = Request.Files;
                // Only the first posted file is handled; any further files in the same request are
                // ignored.
                HttpPostedFileBase file = files[0];
                if (file != null && file.ContentLength > 0)
                {
                    // The extension is lower-cased so ".JPG" matches ".jpg". A name without an
                    // extension yields an empty string, which matches nothing and so is rejected.
                    string fileExtension = Path.GetExtension(file.FileName).ToLower();
                    string[] allowedExtensions = new string[] { ".jpg", ".gif", ".png", ".bmp", ".jpeg" };
                    Boolean flag = false;
                    // The loop sets flag when any allowed extension equals the file's extension;
                    // it does not stop early, but the result is the same.
                    foreach (var ext in allowedExtensions)
                    {
                        if (fileExtension == ext)
                            flag = true;
                    }
                    if (flag)
                    {
                        // Upload Original Pics
                        var timeStamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                        // The name is prefixed with a 17-digit local timestamp running from year
                        // down to milliseconds. An upload named "my photo.png" becomes those 17
                        // digits followed by "my photo.png".
                        fileName = timeStamp + Path.GetFileName(file.FileName);
                        // Spaces are removed after prefixing, so the example is stored and
                        // returned as the digits plus "myphoto.png". The thumbnails below reuse
                        // this exact name.
                        fileName = fileName.Replace(" ", string.Empty);
                        var path = Path.Combine(Server.MapPath("~/uploads/ProfilePictures"), fileName);
                        // Directory.CreateDirectory also creates missing parent folders, so
                        // creating the thumb folders ensures the ProfilePictures folder exists
                        // before SaveAs writes the original there.
                        if (!Directory.Exists(Server.MapPath("~/uploads/ProfilePictures/thumb-70/")))
                        {
                            Directory.CreateDirectory(Server.MapPath("~/uploads/ProfilePictures/thumb-70/"));
                        }
                        if (!Directory.Exists(Server.MapPath("~/uploads/ProfilePictures/thumb-200/")))
                        {
                            Directory.CreateDirectory(Server.MapPath("~/uploads/ProfilePictures/thumb-200/"));
                        }
                        // The original must be on disk before the thumbnail calls, because both
                        // read it from the ProfilePictures folder.
                        file.SaveAs(path);

                        // Upload thumbnails
                        Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/ProfilePictures/") + fileName, Server.MapPath("~/Uploads/ProfilePictures/thumb-70/") + fileName, 70);
                        // The second thumbnail uses the same source and name as the 70 pixel one,
                        // in the thumb-200 folder, so a caller can find either thumbnail from the
                        // returned name alone.
                        Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/ProfilePictures/") + fileName, Server.MapPath("~/Uploads/ProfilePictures/thumb-200/") + fileName, 200);
                    }
                    // Reached with an empty name when the extension was rejected. This lets the
                    // client tell a rejected file from a stored one.
                    return Json(fileName);
                }
                return Json(fileName);
            }
            return Json(fileName);
        }

        /// <summary>
        /// Same flow as UploadProfilePic: validate the extension, timestamp the name, save the
        /// original and make two square thumbnails, here under CNICFrontPic.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult UploadCNICFrontPic(string FolderID)
        {
            string fileName = string.Empty;
            if (Request.Files.Count > 0)
            {
                HttpFileCollectionBase files = Request.Files;
                HttpPostedFileBase file = files[0];
                if (file != null && file.ContentLength > 0)
                {
                    string fileExtension = Path.GetExtension(file.FileName).ToLower();
                    string[] allowedExtensions = new string[] { ".jpg", ".gif", ".png", ".bmp", ".jpeg" };
                    Boolean flag = false;
                    foreach (var ext in allowedExtensions)
                    {
                        if (fileExtension == ext)
                            flag = true;
                    }
                    if (flag)
                    {
                        // Upload Original Pics
                        var timeStamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                        // The stored name is built as in UploadProfilePic: a millisecond timestamp
                        // prefix, then spaces removed.
                        fileName = timeStamp + Path.GetFileName(file.FileName);
                        fileName = fileName.Replace(" ", string.Empty);
                        var path = Path.Combine(Server.MapPath("~/uploads/CNICFrontPic"), fileName);
                        // Creating the thumb folders also creates CNICFrontPic itself, which the
                        // original is saved into.
                        if (!Directory.Exists(Server.MapPath("~/uploads/CNICFrontPic/thumb-70/")))
                        {
                            Directory.CreateDirectory(Server.MapPath("~/uploads/CNICFrontPic/thumb-70/"));
                        }
                        if (!Directory.Exists(Server.MapPath("~/uploads/CNICFrontPic/thumb-200/")))
                        {
                            Directory.CreateDirectory(Server.MapPath("~/uploads/CNICFrontPic/thumb-200/"));
                        }
                        // Saved before the thumbnails, which are generated from this file.
                        file.SaveAs(path);

                        // Upload thumbnails
                        Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/CNICFrontPic/") + fileName, Server.MapPath("~/Uploads/CNICFrontPic/thumb-70/") + fileName, 70);
                        Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/CNICFrontPic/") + fileName, Server.MapPath("~/Uploads/CNICFrontPic/thumb-200/") + fileName, 200);
                    }
                    // Returns the stored name, or an empty string when the extension was rejected.
                    return Json(fileName);
                }
                return Json(fileName);
            }
            return Json(fileName);
        }

        /// <summary>
        /// Same flow as UploadProfilePic, storing the original and its two thumbnails under
        /// CNICBackPic.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult UploadCNICBackPic(string FolderID)
        {
            string fileName = string.Empty;
            if (Request.Files.Count > 0)
            {
                HttpFileCollectionBase files = Request.Files;
                HttpPostedFileBase file = files[0];
                if (file != null && file.ContentLength > 0)
                {
                    string fileExtension = Path.GetExtension(file.FileName).ToLower();
                    string[] allowedExtensions = new string[] { ".jpg", ".gif", ".png", ".bmp", ".jpeg" };
                    Boolean flag = false;
                    foreach (var ext in allowedExtensions)
                    {
                        if (fileExtension == ext)
                            flag = true;
                    }
                    if (flag)
                    {
                        // Upload Original Pics
                        var timeStamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                        // Timestamped, space-free name, the same rule as the other upload actions.
                        fileName = timeStamp + Path.GetFileName(file.FileName);
                        fileName = fileName.Replace(" ", string.Empty);
                        var path = Path.Combine(Server.MapPath("~/uploads/CNICBackPic"), fileName);
                        // Creating the thumb folders also creates the parent CNICBackPic folder
                        // used by SaveAs.
                        if (!Directory.Exists(Server.MapPath("~/uploads/CNICBackPic/thumb-70/")))
                        {
                            Directory.CreateDirectory(Server.MapPath("~/uploads/CNICBackPic/thumb-70/"));
                        }
                        if (!Directory.Exists(Server.MapPath("~/uploads/CNICBackPic/thumb-200/")))
                        {
                            Directory.CreateDirectory(Server.MapPath("~/uploads/CNICBackPic/thumb-200/"));
                        }
                        // The original has to exist before CreateSquareThumb reads it.
                        file.SaveAs(path);

                        // Upload thumbnails
                        Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/CNICBackPic/") + fileName, Server.MapPath("~/Uploads/CNICBackPic/thumb-70/") + fileName, 70);
                        Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/CNICBackPic/") + fileName, Server.MapPath("~/Uploads/CNICBackPic/thumb-200/") + fileName, 200);
                    }
                    // An empty string here means the file was present but its extension was not
                    // allowed.
                    return Json(fileName);
                }
                return Json(fileName);
            }
            return Json(fileName);
        }

        /// <summary>
        /// Same flow as UploadProfilePic, storing the original and its two thumbnails under Logo.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult UploadLogoPic(string FolderID)
        {
            string fileName = string.Empty;
            if (Request.Files.Count > 0)
            {
                HttpFileCollectionBase files = Request.Files;
                HttpPostedFileBase file = files[0];
                if (file != null && file.ContentLength > 0)
                {
                    string fileExtension = Path.GetExtension(file.FileName).ToLower();
                    string[] allowedExtensions = new string[] { ".jpg", ".gif", ".png", ".bmp", ".jpeg" };
                    Boolean flag = false;
                    foreach (var ext in allowedExtensions)
                    {
                        if (fileExtension == ext)
                            flag = true;
                    }
                    if (flag)
                    {
                        // Upload Original Pics
                        var timeStamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                        // Timestamped, space-free name, the same rule as the other upload actions.
                        fileName = timeStamp + Path.GetFileName(file.FileName);
                        fileName = fileName.Replace(" ", string.Empty);
                        var path = Path.Combine(Server.MapPath("~/uploads/Logo"), fileName);
                        // Creating the thumb folders also creates the parent Logo folder.
                        if (!Directory.Exists(Server.MapPath("~/uploads/Logo/thumb-70/")))
                        {
                            Directory.CreateDirectory(Server.MapPath("~/uploads/Logo/thumb-70/"));
                        }
                        if (!Directory.Exists(Server.MapPath("~/uploads/Logo/thumb-200/")))
                        {
                            Directory.CreateDirectory(Server.MapPath("~/uploads/Logo/thumb-200/"));
                        }
                        // Written before the thumbnails, which read from this path.
                        file.SaveAs(path);

                        // Upload thumbnails
                        Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/Logo/") + fileName, Server.MapPath("~/Uploads/Logo/thumb-70/") + fileName, 70);
                        Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/Logo/") + fileName, Server.MapPath("~/Uploads/Logo/thumb-200/") + fileName, 200);
                    }
                    // Returns the stored name, or an empty string for a rejected extension.
                    return Json(fileName);
                }
                return Json(fileName);
            }
            return Json(fileName);
        }
        #endregion

        /// <summary>
        /// Shows the change-password form for the signed-in client. The profile ID comes from the
        /// session, never from the request.
        /// </summary>
        public ActionResult ChangePassword()
        {
            try
            {
                Client client = (Client)Session["ClientInfo"];
                if (client == null)
                {
                    return new HttpStatusCodeResult(401);
                }

                var profileID = client.profileID;
                ViewBag.profileID = profileID;

                var model = new ChangePassword();
                // Loads the user record so the view can show account details next to the form.
                model.User = new UserFacade().GetUserByID(profileID, Models.Utilities.getConnectionString());
                model.ProfileID = profileID;

                return View(model);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }

        /// <summary>
        /// Changes the password of the session's profile and returns the facade's result as JSON.
        /// Any failure returns a bare 400 without a message.
        /// </summary>
        [HttpPost]
        public ActionResult ChangePassword(ChangePassword model)
        {
            try
            {
                Client client = (Client)Session["ClientInfo"];
                if (client == null)
                {
                    return new HttpStatusCodeResult(401);
                }

                // Any ProfileID posted with the form is overwritten, so only the signed-in
                // client's password can be changed.
                model.ProfileID = client.profileID;
                // An empty old password is passed on as an empty string instead of being
                // encrypted. A non-empty one is encrypted with the same GetEncryptedStringOld call
                // used for the new password, so the facade compares stored and supplied values in
                // one form.
                if (string.IsNullOrEmpty(model.OldPassword))
                    model.OldPassword = "";
                else
                    model.OldPassword = Encryption.GetEncryptedStringOld(model.OldPassword, false);

                // The new password is encrypted the same way before the facade applies the update.
                return Json(new UserFacade().UpdatePassword(model.ProfileID, model.OldPassword, Encryption.GetEncryptedStringOld(model.Password, false), Models.Utilities.getConnectionString()));

            }
            catch (Exception)
            {
                return new HttpStatusCodeResult(400);
            }
        }


        /// <summary>
        /// Sets a new status on one of the seller's orders, then notifies the buyer and emails both
        /// parties. A missing orderID or orderStatusTypeID makes .Value throw, which is caught and
        /// answered with 400.
        /// </summary>
        public ActionResult OrderStatusUpdate(OrderStatus orderStatus)
        {
            try
            {
                Client client = (Client)Session["ClientInfo"];
                if (client == null)
                {
                    return new HttpStatusCodeResult(401);
                }

                var orderFacade = new OrderFacade();
                // Ownership check: the order must belong to the signed-in seller, otherwise 400 is
                // returned and nothing is written.
                if (orderFacade.GetOrderByID(orderStatus.orderID.Value, Models.Utilities.getConnectionString()).sellerProfileID != client.profileID)
                {
                    return new HttpStatusCodeResult(400);
                }
                // First a status row is recorded for the order and acting profile, then the
                // order's current status is updated. Both writes happen before any notification or
                // email.
                orderFacade.InsertOrderStatus(orderStatus.orderID.Value, orderStatus.orderStatusTypeID.Value, client.profileID, Models.Utilities.getConnectionString());
                orderFacade.UpdatExistingOrderStatus(orderStatus.orderID.Value, orderStatus.orderStatusTypeID.Value, Models.Utilities.getConnectionString());

                // The status name is looked up only for the notice and email text. The order is
                // read again to get buyer, seller, number, price and pickup data.
                Statuses status = new LookupFacade().GetOrderStatusByID(orderStatus.orderStatusTypeID.Value, Models.Utilities.getConnectionString());
                Order order = new OrderFacade().GetOrderByID(Convert.ToInt32(orderStatus.orderID), Models.Utilities.getConnectionString());
                User buyer = new UserFacade().GetUserByID(order.buyerProfileID.Value, Models.Utilities.getConnectionString());
                User seller = new UserFacade().GetUserByID(order.sellerProfileID.Value, Models.Utilities.getConnectionString());

                //Notification
                Entity.Notification notification = new Entity.Notification();
                notification.notificationTypeID = 2; //Notification
                notification.groupID = 1;      //Dashboard
                notification.isRead = false;
                notification.noticeDate = DateTime.Now;
                notification.senderID = client.profileID;
                // The notice goes to the buyer, with the seller as sender.
                notification.receiverID = buyer.profileID;
                notification.notice = "Status of your order Number : " + order.orderNumber + " has been changed to " + status.statusName;
                new NotificationFacade().InsertNotification(notification, Models.Utilities.getConnectionString());


                string pickUpDateTime = "";
                // DateTime.MinValue on PickUpDate is treated as no pickup, so the pickup text
                // stays empty. Otherwise the short date and PickUpTime are joined with a space.
                if (order.PickUpDate != DateTime.MinValue)
                {
                    pickUpDateTime = order.PickUpDate.ToShortDateString() + " " + order.PickUpTime;
                }
                // One email goes to the buyer with "MyOrder" and one to the seller with
                // "OrderReceived". If either throws, the 400 is returned after the status and
                // notification are already stored.
                SendChangeOrderStatusEmail(order.buyerProfileID.Value, buyer.firstName, buyer.email, order.orderID.Value, order.price, pickUpDateTime, "MyOrder", status.statusName);
                SendChangeOrderStatusEmail(order.sellerProfileID.Value, seller.firstName, seller.email, order.orderID.Value, order.price, pickUpDateTime, "OrderReceived", status.statusName);

                return Json(true, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }

        /// <summary>
        /// Handles a link that carries an encrypted order token. It decrypts the token as
        /// "profileID,orderID,type", stores the type in the session, and redirects. A token with
        /// fewer than three parts or non-numeric IDs throws and is answered with 400.
        /// </summary>
        public ActionResult RedirectToOrder(string Order, string Page)
        {
            try
            {
                Client client = (Client)Session["ClientInfo"];
                string encrypted = Encryption.passwordDecrypt(Order);
                // Token order is parts[0] profile ID, parts[1] order ID, parts[2] page type. For
                // example, "12,345,MyOrder" gives profile 12 and type "MyOrder".
                string[] parts = encrypted.Split(',');
                int OrderID = Convert.ToInt32(parts[1]);
                int profileID = Convert.ToInt32(parts[0]);
                string Type = parts[2];

                // The type is stored before the sign-in check, so it is saved in the session even
                // when the visitor is sent to sign in.
                Session["RedirectPageFromEmail"] = Type;

                if (client == null)
                {
                    return RedirectToAction("Index", "Home", new { ReturnPage = "SignIn" });
                }
                else
                {
                    // Only a signed-in client whose profile matches the token reaches the seller
                    // dashboard. Anyone else is sent to the sign-in page, as a visitor with no
                    // session is.
                    if (profileID == client.profileID)
                    {
                        return RedirectToAction("Index", "Seller");
                    }
                    else
                    {
                        return RedirectToAction("Index", "Home", new { ReturnPage = "SignIn" });
                    }
                }

            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }

        /// <summary>
        /// Shows one page of the client's notifications. The Pager gets the total count, the page
        /// index and the page size, which default to page 1 of 15.
        /// </summary>
        public ActionResult Notifications(int pageIndex = 1, int PageSize = 15)
        {
            try
            {
                Client client = (Client)Session["ClientInfo"];
                if (client == null)
                {
                    return new HttpStatusCodeResult(401);
                }

                var data = new NotificationsViewModel();
                // The page of rows and the total count come from separate facade calls with the
                // same profile and paging inputs.
                data.Notifications = new NotificationFacade().Notifications(client.profileID, Models.Utilities.getConnectionString(), pageIndex, PageSize);
                data.NotificationsCount = new NotificationFacade().NotificationsCount(client.profileID, Models.Utilities.getConnectionString());
                data.Pager = new Pager(data.NotificationsCount, pageIndex, PageSize);

                return View(data);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }


        /// <summary>
        /// Returns the client's top notifications as JSON. AllowGet is required because this action
        /// answers GET requests, and MVC refuses JSON on GET otherwise.
        /// </summary>
        [HttpGet]
        public ActionResult GetTopNotifications()
        {
            try
            {
                Client client = (Client)Session["ClientInfo"];
                if (client == null)
                {
                    return new HttpStatusCodeResult(401);
                }

                var data = new NotificationsViewModel();
                data.Notifications = new NotificationFacade().GetTopNotifications(client.profileID, Models.Utilities.getConnectionString());
                return Json(data, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }

        /// <summary>
        /// Marks each notification in a comma-separated ID list as read. There is no session check
        /// here, so the IDs are used as given.
        /// </summary>
        public ActionResult UpdateNotificationsStatus(string NotificationsIDs)
        {
            try
            {
                // A null argument makes Split throw, and the call ends in 400.
                string[] IDs = NotificationsIDs.Split(',');
                var facade = new NotificationFacade();

                for (int i = 0; i < IDs.Count(); i++)
                {
                    // Empty entries are skipped, so "3,7," or "3,,7" updates only 3 and 7. A
                    // non-numeric entry makes Convert.ToInt32 throw; IDs before it are already
                    // updated when the 400 is returned.
                    if (IDs[i] != "")
                    {
                        facade.UpdateNotificationsStatus(Convert.ToInt32(IDs[i]), true, Models.Utilities.getConnectionString());
                    }
                }
                return Json(true, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }

        /// <summary>
        /// Shows one page of the signed-in seller's packages, built the same way as Notifications:
        /// a page of rows, a total count, and a Pager.
        /// </summary>
        public ActionResult Packages(int pageIndex = 1, int PageSize = 15)
        {
            try
            {
                Client client = (Client)Session["ClientInfo"];
                if (client == null)
                {
                    return new HttpStatusCodeResult(401);
                }

                var data = new PackagesViewModel();
                data.Packages = new PackageFacade().Packages(client.profileID, Models.Utilities.getConnectionString(), pageIndex, PageSize);
                data.PackagesCount = new PackageFacade().PackagesCount(client.profileID, Models.Utilities.getConnectionString());
                data.Pager = new Pager(data.PackagesCount, pageIndex, PageSize);

                return View(data);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }

        /// <summary>
        /// Shows the weekly package editor. An id of 0 means a new package; a positive id loads
        /// that package and its details.
        /// </summary>
        public ActionResult AddEditWeeklyPackage(int id = 0)
        {
            var profileID = 0;
            
            try
            {
                Client client = (Client)Session["ClientInfo"];
                var vm = new WeeklyPackageViewModel();

                if (client == null)
                {
                    return new HttpStatusCodeResult(401);
                }

                if (id > 0)
                {
                    vm.Package = new PackageFacade().GetPackageByID(id, Models.Utilities.getConnectionString());
                    // A package ID that no longer exists falls back to an empty Package, so the
                    // editor opens blank instead of failing on the SellerID assignment below.
                    if (vm.Package == null) vm.Package = new Entity.Package();

                    vm.packageDetails = new PackageFacade().ListPackageDetailByPackageID(id, Models.Utilities.getConnectionString());
                }


                profileID = client.profileID;
                // SellerID is always set from the session. SaveWeeklyPackage later requires the
                // posted SellerID to match the session, so this value must reach the form.
                vm.Package.SellerID = profileID;
                vm.SellerID = profileID;
                
                return View(vm);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }

        /// <summary>
        /// Creates or updates a package and its details from the posted model and returns the
        /// package ID as JSON.
        /// </summary>
        [HttpPost]
        public ActionResult SaveWeeklyPackage(WeeklyPackageViewModel obj)
        {
            try
            {
                Client user = (Client)Session["ClientInfo"];
                if (user == null)
                {
                    return new HttpStatusCodeResult(401);
                }


                var facade = new PackageFacade();
                // Rejects the request when the posted SellerID is not the session's profile. For
                // an existing package it also rejects when the stored package belongs to someone
                // else. The stored lookup runs only when PackageID > 0, because || and &&
                // short-circuit.
                if (obj.Package.SellerID != user.profileID || (obj.Package.PackageID > 0 && facade.GetPackageByID(obj.Package.PackageID, Models.Utilities.getConnectionString()).SellerID != user.profileID))
                {
                    return new HttpStatusCodeResult(400);
                }
                //if Update Existing record
                if (obj.Package.PackageID > 0)
                {
                    // Existing package: the header is updated first. Each detail then gets this
                    // PackageID, so the posted detail cannot point at another package.
                    facade.UpdatePackage(obj.Package, Models.Utilities.getConnectionString());

                    foreach (PackageDetail detail in obj.packageDetails)
                    {
                        // Each MealTimeNarray posted from the form is joined into its matching
                        // string, so ["1","4"] becomes "1,4". A null array leaves that MealTime
                        // string as posted.
                        detail.PackageID = obj.Package.PackageID;
                        //implode array into comma separated string
                        if (detail.MealTime1array != null) detail.MealTime1 = String.Join(",", detail.MealTime1array);
                        if (detail.MealTime2array != null) detail.MealTime2 = String.Join(",", detail.MealTime2array);
                        if (detail.MealTime3array != null) detail.MealTime3 = String.Join(",", detail.MealTime3array);
                        if (detail.MealTime4array != null) detail.MealTime4 = String.Join(",", detail.MealTime4array);
                        if (detail.MealTime5array != null) detail.MealTime5 = String.Join(",", detail.MealTime5array);

                        // A detail with a positive PackageDetailID is updated; one without an ID
                        // is new and inserted. Details missing from the post are left untouched.
                        if (detail.PackageDetailID > 0)
                        {
                            facade.UpdatePackageDetail(detail, Models.Utilities.getConnectionString());
                        }
                        else
                        {
                            facade.InsertPackageDetail(detail, Models.Utilities.getConnectionString());
                        }
                    }
                }
                else
                {
                    // New package: the header is inserted first, because its returned ID is needed
                    // on every detail. .Value throws if the facade returns no ID, and the result
                    // is 400.
                    obj.Package.PackageID = facade.InsertPackage(obj.Package, Models.Utilities.getConnectionString()).Value;

                    foreach (PackageDetail detail in obj.packageDetails)
                    {
                        // Every detail of a new package is inserted, whatever PackageDetailID it
                        // carries.
                        detail.PackageID = obj.Package.PackageID;

                        //implode array into comma separated string
                        if (detail.MealTime1array != null) detail.MealTime1 = String.Join(",", detail.MealTime1array);
                        if (detail.MealTime2array != null) detail.MealTime2 = String.Join(",", detail.MealTime2array);
                        if (detail.MealTime3array != null) detail.MealTime3 = String.Join(",", detail.MealTime3array);
                        if (detail.MealTime4array != null) detail.MealTime4 = String.Join(",", detail.MealTime4array);
                        if (detail.MealTime5array != null) detail.MealTime5 = String.Join(",", detail.MealTime5array);

                        facade.InsertPackageDetail(detail, Models.Utilities.getConnectionString());
                    }
                }
                // The client receives the package ID, which for a new package is the one just
                // created.
                return Json(obj.Package.PackageID);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }

        /// <summary>
        /// Shows the monthly package editor. Details are loaded per week through the
        /// ListPackageDetailByPackageID overload that takes a week number from 1 to 4.
        /// </summary>
        public ActionResult AddEditMonthlyPackage(int id = 0)
        {
            var profileID = 0;

            try
            {
                Client client = (Client)Session["ClientInfo"];
                var vm = new MonthlyPackageViewModel();

                if (client == null)
                {
                    return new HttpStatusCodeResult(401);
                }

                if (id > 0)
                {
                    vm.Package = new PackageFacade().GetPackageByID(id, Models.Utilities.getConnectionString());
                    // A missing package falls back to an empty Package, as in
                    // AddEditWeeklyPackage.
                    if (vm.Package == null) vm.Package = new Entity.Package();

                    vm.packageDetailWeek1 = new PackageFacade().ListPackageDetailByPackageID(id, 1, Models.Utilities.getConnectionString());
                    vm.packageDetailWeek2 = new PackageFacade().ListPackageDetailByPackageID(id, 2, Models.Utilities.getConnectionString());
                    vm.packageDetailWeek3 = new PackageFacade().ListPackageDetailByPackageID(id, 3, Models.Utilities.getConnectionString());
                    vm.packageDetailWeek4 = new PackageFacade().ListPackageDetailByPackageID(id, 4, Models.Utilities.getConnectionString());

                }
                else
                {
                    // A new package gets four empty week lists, so the view has a non-null list
                    // for every week.
                    vm.packageDetailWeek1 = new List<Entity.PackageDetail>();
                    vm.packageDetailWeek2 = new List<Entity.PackageDetail>();
                    vm.packageDetailWeek3 = new List<Entity.PackageDetail>();
                    vm.packageDetailWeek4 = new List<Entity.PackageDetail>();
                }
                profileID = client.profileID;
                // SellerID is taken from the session, the same as in the weekly editor.
                vm.Package.SellerID = profileID;
                vm.SellerID = profileID;
                
                return View(vm);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }
    }
}
