/*
 * Serves a seller's signed-in pages: deal gallery upload and listing, removal of gallery items,
 * meals and deals, the order lists, and the profile forms and their save. Most actions read Client
 * from Session["ClientInfo"] and return 401 when it is missing, and catch any exception as a 400
 * carrying its message. Data goes through the facade classes with a connection string from
 * Models.Utilities, and lookup lists come from ServiceLink.Lookup. Deletes compare the owner's
 * profileID with the session's before deleting. Saving a profile writes the seller, user and
 * address rows, then refreshes the Client in the session.
 */
using System;
using System.Collections.Generic;
using Entity;
using ServiceLink;
using ServiceLink.Facade;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using ValbeDex.Helpers.Filters;
using ValbeDex.Models;
using ValbeDex.ViewModel;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Web.Configuration;
using System.Web.Script.Serialization;
using System.IO;
using Entity.Helper;
using System.Net.Http;
using System.Net.Http.Headers;
using Utilities;
using System.Data.SqlClient;
using DataTables.AspNet.Mvc5;
using DataTables.AspNet.Core;

namespace ValbeDex.Controllers
{
    public partial class SellerController : BaseController
    {
        public ActionResult UploadDealGallery()
        {
            try
            {

                Client objClient = (Client)Session["ClientInfo"];
                if (objClient == null)
                {
                    return new HttpStatusCodeResult(401);
                }

                var filename = string.Empty;

                string folderid = Request.Form["FolderID"];
                // The folder used below is the one in Session["FolderID"], not the posted
                // FolderID.
                folderid = (string)Session["FolderID"];

                int sellerID = 0;
                if (Request.Form["SellerID"] != null)
                {
                    string[] parts = Request.Form["SellerID"].ToString().Split(',');
                    sellerID = Convert.ToInt32(parts[0]);
                }
                // The gallery rows' seller is the signed-in profile, whatever SellerID was posted.
                sellerID = objClient.profileID;


                int dealID = 0;
                // Only the first of comma-separated values is used, so "12,12" gives deal 12; a
                // non-number throws and ends in a 400.
                if (Request.Form["DealID"] != null)
                {
                    string[] parts = Request.Form["DealID"].ToString().Split(',');
                    dealID = Convert.ToInt32(parts[0]);
                }


                for (int i = 0; i < Request.Files.Count; i++)
                {
                    HttpFileCollectionBase files = Request.Files;

                    HttpPostedFileBase file = files[i];

                    if (file != null)
                    {
                        if (file.ContentLength > 0)
                        {

                            // ToLower makes the check ignore case, so "PHOTO.JPG" passes; files
                            // with other extensions are skipped without an error.
                            string extension = Path.GetExtension(file.FileName).ToLower();

                            string[] extensions = new[] { ".jpg", ".gif", ".png", ".bmp", ".jpeg" };
                            bool isAllowed = false;
                            foreach (var ext in extensions)
                            {
                                if (extension == ext)
                                    isAllowed = true;
                            }

                            if (isAllowed)
                            {
                                // A millisecond timestamp prefix keeps two uploads with the same
                                // name apart; spaces are then removed from the stored name.
                                string timeStamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                                filename = timeStamp + Path.GetFileName(file.FileName);
                                filename = filename.Replace(" ", string.Empty);

                                var path = Path.Combine(Server.MapPath("~/uploads/Product/" + folderid + "/"), filename);
                               
                                // Directory.CreateDirectory also creates missing parent folders,
                                // so this also creates the product folder that SaveAs writes the
                                // original into.
                                if (!Directory.Exists(Server.MapPath("~/uploads/Product/" + folderid + "/" + "thumb-60/")))
                                {
                                    Directory.CreateDirectory(Server.MapPath("~/uploads/Product/" + folderid + "/" + "thumb-60/"));
                                }

                                if (!Directory.Exists(Server.MapPath("~/uploads/Product/" + folderid + "/" + "thumb-200/")))
                                {
                                    Directory.CreateDirectory(Server.MapPath("~/uploads/Product/" + folderid + "/" + "thumb-200/"));
                                }

                                file.SaveAs(path);

                                // Makes two square thumbnails from the saved original: size 80
                                // into thumb-60 and size 200 into thumb-200, under the same file
                                // name.
                                Utilities.Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/Product/" + folderid + "/" + "") + filename,
                                            Server.MapPath("~/Uploads/Product/" + folderid + "/" + "thumb-60/") + filename, 80);
                                Utilities.Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/Product/" + folderid + "/" + "") + filename,
                                            Server.MapPath("~/Uploads/Product/" + folderid + "/" + "thumb-200/") + filename, 200);

                                // Gallery type 1 is set here; the title keeps the uploaded name as
                                // sent, spaces included.
                                Gallery objGallery = new Gallery();
                                objGallery.galleryTypeID = 1;
                                objGallery.filename = filename;
                                objGallery.dealID = dealID;
                                objGallery.sellerID = sellerID;
                                objGallery.title = file.FileName;

                                new DealFacade().InsertGallery(objGallery, Models.Utilities.getConnectionString());

                            }
                        }
                    }
                }

                // Returns true once the loop ends, even when no file was saved.
                return Json(true);
            }
            catch (Exception ex)
            {
                // Any failure, including a bad form number or a file error, becomes a 400 carrying
                // the exception message.
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }

        [HttpGet]
        public ActionResult GetDealGallery(int id)
        {
            try
            {
                Client objClient = (Client)Session["ClientInfo"];
                if (objClient == null)
                {
                    return new HttpStatusCodeResult(401);
                }

                // JsonRequestBehavior.AllowGet is needed because MVC refuses JSON for GET requests
                // by default.
                return Json(new DealFacade().ListGalleryByDealID(id, Models.Utilities.getConnectionString()), JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }

        [HttpPost]
        public ActionResult RemoveDealFileFromServer(int id)
        {
            try
            {
                Client objClient = (Client)Session["ClientInfo"];
                if (objClient == null)
                {
                    return new HttpStatusCodeResult(401);
                }

                // && short-circuits, so the delete runs only when the item's owner is the
                // signed-in profile; otherwise false is returned and nothing is removed.
                bool delete = new MealFacade().GetGalleryItemOwnerID(id, Models.Utilities.getConnectionString()) == objClient.profileID && new MealFacade().DeleteMealGalleryItem(id, Models.Utilities.getConnectionString());
                return Json(delete);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }

        [HttpPost]
        public ActionResult DeleteMeal(int id)
        {
            try
            {
                Client objClient = (Client)Session["ClientInfo"];
                if (objClient == null)
                {
                    return new HttpStatusCodeResult(401);
                }
                // Same ownership check for meals: the delete runs only when the meal's profileID
                // is the session's.
                var ok = new MealFacade().GetMealByID(id, Models.Utilities.getConnectionString()).profileID == objClient.profileID && new MealFacade().DeleteMeal(id, Models.Utilities.getConnectionString());
                return Json(ok);

            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }

        [HttpPost]
        public ActionResult DeleteDeal(int id)
        {
            try
            {
                Client objClient = (Client)Session["ClientInfo"];
                if (objClient == null)
                {
                    return new HttpStatusCodeResult(401);
                }

                // Same ownership check for deals before DeleteDeal runs.
                var ok = new DealFacade().GetDealByID(id, Models.Utilities.getConnectionString()).profileID == objClient.profileID && new DealFacade().DeleteDeal(id, Models.Utilities.getConnectionString());
                return Json(ok);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }

        public ActionResult MyOrder()
        {
            try
            {
                Client objClient = (Client)Session["ClientInfo"];

                if (objClient == null)
                {
                    return new HttpStatusCodeResult(401);
                }
                // The signed-in profile's orders as a buyer, passed to the view through ViewBag.
                ViewBag.MyOrders = new OrderFacade().BuyerOrders(objClient.profileID, Models.Utilities.getConnectionString());
                return View();
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }

        public ActionResult OrderReceived()
        {
            try
            {
                Client objClient = (Client)Session["ClientInfo"];

                if (objClient == null)
                {
                    return new HttpStatusCodeResult(401);
                }              
                // Renders only the page; the order list comes from OrderReceivedResults.
                return View();
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }
      
        public ActionResult OrderReceivedResults(int pageIndex=1, int PageSize = 15, int DateFilter = 1,int CountryID = 0)
        {
            try
            {
                Client objClient = (Client)Session["ClientInfo"];

                if (objClient == null)
                {
                    return new HttpStatusCodeResult(401);
                }

                SellerOrdersViewModel objModel = new SellerOrdersViewModel();
                // The page of orders and the total count are both read with the same seller,
                // country and date filter; CountryID 0 and DateFilter 1 are the defaults passed
                // through.
                objModel.Orders = new OrderFacade().SellerOrders(objClient.profileID, CountryID, Models.Utilities.getConnectionString(), pageIndex, PageSize, DateFilter);
                objModel.OrdersCount = new OrderFacade().SellerOrdersCount(objClient.profileID, CountryID, Models.Utilities.getConnectionString(), DateFilter);
                // The pager is built from the total count and the current page index.
                objModel.Pager = new Pager(objModel.OrdersCount, pageIndex, 10);
                objModel.Statuses = new LookupFacade().OrderStatuses(Models.Utilities.getConnectionString());
                return View(objModel);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }
       

        public async Task<ActionResult> PersonalInfoForRegistration(string id)
        {
            try
            {

                // The session profile is used only for a positive id and a signed-in client;
                // otherwise profileID stays 0 and the action redirects home. A null id converts to
                // 0, while a non-numeric id throws and gives a 400.
                int profileID = Convert.ToInt32(id) > 0 && Session["ClientInfo"] != null ? ((Client)Session["ClientInfo"]).profileID : 0;

                List<Entity.Country> objCountry = new List<Entity.Country>();
                List<Entity.City> objCity = new List<Entity.City>();
                List<Entity.Title> objTitle = new List<Entity.Title>();

                int countryID = 0;
                if (Session["countryID"] != null)
                {
                    // Unboxed as int; without a stored country the view gets 0.
                    countryID = (int)Session["countryID"];
                }


                if (profileID > 0)
                {

                    objCountry = await ServiceLink.Lookup.GetCountries();
                    objCity = await ServiceLink.Lookup.GetCities();
                    objTitle = await ServiceLink.Lookup.GetProfileTitles();

                    ViewBag.CountryID = countryID;
                    ViewBag.profileID = profileID;
                    ViewBag.ListCountries = objCountry;
                    ViewBag.addressTypes = new AddressFacade().GetaddressTypes(Models.Utilities.getConnectionString());
                    ViewBag.ListCities = objCity;
                    ViewBag.ListTitles = objTitle;

                    // Each lookup falls back to an empty object, so the view gets a seller, user
                    // and address that are not null.
                    Seller objSeller = new SellerFacade().GetSellerByID(profileID, Models.Utilities.getConnectionString());
                    if (objSeller == null)
                    { objSeller = new Seller(); }

                    objSeller.User = new UserFacade().GetUserByID(profileID, Models.Utilities.getConnectionString());
                    if (objSeller.User == null)
                        objSeller.User = new User();

                    objSeller.address = new AddressFacade().GetaddressByID(profileID, Models.Utilities.getConnectionString());
                    if (objSeller.address == null)
                        objSeller.address = new UserAddress();

                    objSeller.categories = new LookupFacade().ListCategories(Models.Utilities.getConnectionString());

                    objSeller.profileID = profileID;
                    // false marks a registration, which SaveSellerPersonalInfo uses to choose the
                    // session update and the email.
                    objSeller.isEditProfile = false;
                    return View("_PersonalInfo", objSeller);
                }
                return RedirectToAction("Index", "Home");


            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }

        public async Task<ActionResult> EditProfile(string id)
        {
            try
            {
                Client userSessionObject = (Client)Session["ClientInfo"];
                if (userSessionObject == null)
                {
                    return new HttpStatusCodeResult(401);
                }

                // The profile always comes from the session, never from the id in the route.
                int profileID = userSessionObject.profileID;


                List<Entity.Country> objCountry = new List<Entity.Country>();
                List<Entity.City> objCity = new List<Entity.City>();
                List<Entity.Title> objTitle = new List<Entity.Title>();

                int countryID = 0;
                if (Session["countryID"] != null)
                {
                    countryID = (int)Session["countryID"];
                }



                objCountry = await ServiceLink.Lookup.GetCountries();
                objCity = await ServiceLink.Lookup.GetCities();
                objTitle = await ServiceLink.Lookup.GetProfileTitles();

                ViewBag.CountryID = countryID;
                ViewBag.profileID = profileID;
                ViewBag.ListCountries = objCountry;
                ViewBag.addressTypes = new AddressFacade().GetaddressTypes(Models.Utilities.getConnectionString());
                ViewBag.ListCities = objCity;
                ViewBag.ListTitles = objTitle;

                Seller objSeller = new SellerFacade().GetSellerByID(profileID, Models.Utilities.getConnectionString());
                if (objSeller == null)
                { objSeller = new Seller(); }

                objSeller.User = new UserFacade().GetUserByID(profileID, Models.Utilities.getConnectionString());
                if (objSeller.User == null)
                    objSeller.User = new User();


                objSeller.address = new AddressFacade().GetaddressByID(profileID, Models.Utilities.getConnectionString());
                if (objSeller.address == null)
                    objSeller.address = new UserAddress();


                // The seller form shows the photo stored on the user record.
                objSeller.profilePhoto = objSeller.User.profilePhoto;

                objSeller.profileID = profileID;


                objSeller.categories = new LookupFacade().ListCategories(Models.Utilities.getConnectionString());

                // true marks an edit, so saving keeps the current session Client and sends no
                // email.
                objSeller.isEditProfile = true;
                return View("_EditPersonalInfo", objSeller);

            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }


        /// <summary>
        /// ValidateInput(false) lets markup in posted fields pass request validation for this
        /// action.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult SaveSellerPersonalInfo(Seller objSeller, bool isEditProfile = false)
        {

            string filename = string.Empty;
            ClientObject objClientObject = new ClientObject();

            Seller objPersonalInfo = new Seller();

            Client objClient = (Client)Session["ClientInfo"];
            // This check runs before the try block, so a missing session gives 401, not 400.
            if (objClient == null)
            {
                return new HttpStatusCodeResult(401);
            }
            // The posted profileID is replaced by the session's.
            objSeller.profileID = objClient.profileID;

            SellerFacade facade = new SellerFacade();
            objSeller.isActive = true;
            if (Request.Form["FoodCategory"] != null)
                objSeller.FoodCategory = Request.Form["FoodCategory"];

            try
            {
                // An existing seller row (sellerID > 0) is updated; otherwise a row is inserted
                // only when the posted user is marked as seller, so a buyer saving the form gets
                // no seller row.
                if (facade.GetSellerByID(objSeller.profileID, Models.Utilities.getConnectionString()).sellerID > 0)
                {
                    facade.UpdateSeller(objSeller, Models.Utilities.getConnectionString());
                }
                else
                {
                    if (objSeller.User.isSeller == true)
                    {
                        facade.InsertSeller(objSeller, Models.Utilities.getConnectionString());
                    }
                }

                objSeller.registrationStatusID = 2;

                // UpdateUser below writes the posted User, so it is given the session profileID
                // first.
                objSeller.User.profileID = objSeller.profileID;

                User objuser = new UserFacade().GetUserByID(objSeller.profileID, Models.Utilities.getConnectionString());
                objuser.email = objSeller.User.email;
                objuser.firstName = objSeller.User.firstName;
                objuser.phoneNumber = objSeller.User.phoneNumber;
                objuser.profileID = objSeller.User.profileID;
                objuser.titleID = objSeller.User.titleID;
                objuser.isSeller = objSeller.User.isSeller;

                new UserFacade().UpdateUser(objSeller.User, Models.Utilities.getConnectionString());

                // The photo is written only when one is sent, so an empty field keeps the stored
                // photo.
                if (!String.IsNullOrEmpty(objSeller.profilePhoto))
                    new UserFacade().UpdateProfilePic(objSeller.profileID, objSeller.profilePhoto, Models.Utilities.getConnectionString());

                objSeller.address.profileID = objSeller.profileID;

                // An address with an id is updated; one without is inserted for this profile.
                if (objSeller.address.addressID > 0)
                {
                    new AddressFacade().Updateaddress(objSeller.address, Models.Utilities.getConnectionString());
                }
                else
                {
                    new AddressFacade().Insert(objSeller.address, Models.Utilities.getConnectionString());
                }

                // On registration the session Client becomes the seller's profile object with
                // profileID and isSeller set; on edit the existing Client keeps its data and only
                // takes isSeller and any non-empty photo or username.
                if (!objSeller.isEditProfile)
                {
                    Session["SellerInfo"] = null;
                    Session["SellerInfo"] = objSeller;

                    objClient = objSeller.profile;
                    objClient.profileID = objSeller.profileID;
                    objClient = objSeller.profile;
                    objClient.isSeller = objSeller.User.isSeller;
                    Session["ClientInfo"] = objClient;
                }
                else
                {
                    objClient = (Client)Session["ClientInfo"];
                    objClient.isSeller = objSeller.User.isSeller;
                    if (!string.IsNullOrEmpty(objSeller.profilePhoto))
                        objClient.profilePhoto = objSeller.profilePhoto;
                    if (!string.IsNullOrEmpty(objSeller.username))
                        objClient.username = objSeller.username;
                    objClient.isSeller = objSeller.User.isSeller;
                    Session["ClientInfo"] = objClient;
                }

                if (!objSeller.isEditProfile)
                {                   
                    // Only registrations send an email: the seller email when the user is marked
                    // as seller, the buyer email otherwise.
                    if (objSeller.User.isSeller == true)
                    {
                        //Email notification for seller registration
                        var sendEmail = SendSellerRegistrationEmail(objSeller.User.phoneNumber, objSeller.User.firstName, objSeller.User.email);
                    }
                    else {
                        //Email notification for buyer modifying to seller
                        var sendEmail = SendBuyerRegistrationEmail(objSeller.User.phoneNumber, objSeller.User.firstName, objSeller.User.email);

                    }
                }

              
                // Returns true after all rows and the session have been updated; any failure above
                // gives a 400 instead.
                return Json(true);

            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }
    }
}
