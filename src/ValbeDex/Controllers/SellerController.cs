/*
 * Handles the seller-side pages: the seller home page, the dashboard and menu, creating and
 * editing meals, uploading and removing meal gallery images, and creating deals built from a
 * seller's meals. Every action reads the signed-in Client from Session["ClientInfo"]. If it is
 * missing, Index redirects to Home and the other actions answer 401. Index and Dashboard store
 * FolderID, SellerID, logo and regID in the session, and Menu, the meal forms and the deal form
 * later read FolderID from there. Save actions confirm that an existing meal or deal belongs to
 * the session profile before changing it. Most actions turn any exception into a 400 that carries
 * the exception message.
 */
using DataTables.AspNet.Core;
using DataTables.AspNet.Mvc5;
using Entity;
using Entity.ViewModel;
using Newtonsoft.Json;
using ServiceLink;
using ServiceLink.Facade;
using ServiceLink.PayfortServiceReference;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using ValbeDex.CustomAttribute;
using ValbeDex.Helpers.Filters;
using ValbeDex.Models;
using ValbeDex.RestClient;
using ValbeDex.ViewModel;
using Meal = Entity.Meal;

namespace ValbeDex.Controllers
{
    using Utilities = ValbeDex.Models.Utilities;

    [ExcludeFilter(typeof(LoginFilterAttribute))]
    public partial class SellerController : BaseController
    {
        // GET: Seller
        public ActionResult Index(string Page = "")
        {
            // Reads the signed-in user first. Without a session the user is sent to the home page
            // rather than given a 401, because this action renders a full page.
            Client userSessionObject = (Client)Session["ClientInfo"];
            if (userSessionObject == null)
            {
                return RedirectToAction("Index", "Home");
            }
            int profileID = userSessionObject.profileID;
            Seller objSeller = new SellerFacade().GetSellerByID(profileID, Utilities.getConnectionString());
            int cartCount = 0;
            if (objSeller != null)
            {
                // The seller row lacks the user fields, so the user record is loaded onto it; the
                // registration checks and the profile photo below depend on it.
                objSeller.User = new UserFacade().GetUserByID(profileID, Utilities.getConnectionString());
                // Sellers with registration status 6, and unregistered profiles (status 0) with no
                // first name yet, are sent to finish registration. The else-if catches any other
                // profile that still has no first name.
                if ((objSeller.isSeller == true && objSeller.registrationStatusID == 6) || (objSeller.registrationStatusID == 0 && string.IsNullOrEmpty(objSeller.User.firstName)))
                {
                    ViewData["RegistrationPage"] = true;
                    return RedirectToAction("Registration", new { id = profileID });
                }
                else if (string.IsNullOrEmpty(objSeller.User.firstName))
                {
                    return RedirectToAction("Registration", new { id = profileID });
                }
                objSeller.profilePhoto = objSeller.User.profilePhoto;
                bool? isSeller = objSeller.User.isSeller;
                if (isSeller == true)
                    ViewData["isSeller"] = true;
                // These session values feed later requests: Menu and the meal and deal forms read
                // FolderID from the session instead of querying the seller again.
                Session["FolderID"] = objSeller.FolderID;
                Session["SellerID"] = objSeller.sellerID;
                Session["logo"] = objSeller.logo;
                Session["regID"] = objSeller.registrationStatusID;
                ViewBag.profileID = profileID;
            }

            // CurrentOrderID holds comma-separated order IDs with a trailing comma. For example,
            // "12,15," becomes "12,15" after TrimEnd and then ["12","15"], and the empty check
            // skips any blank entry that remains.
            if (Session["CurrentOrderID"] != null)
            {
                string currentorderId = (string)Session["CurrentOrderID"];
                currentorderId = currentorderId.TrimEnd(',');
                string[] ArrOrderId = currentorderId.Split(',');

                for (int i = 0; i < ArrOrderId.Length; i++)
                {
                    if (ArrOrderId[i] != "")
                    {
                        // For each order, the buyer's saved address becomes the delivery address,
                        // the session profile becomes the buyer, and the status is set to 1, all
                        // before the order is reloaded.
                        UserAddress objAdd = new AddressFacade().GetaddressByID(userSessionObject.profileID, Utilities.getConnectionString());
                        new OrderFacade().UpdateDeliveryAddressInOrder(Convert.ToInt32(ArrOrderId[i]), objAdd.address, Utilities.getConnectionString());
                        new OrderFacade().UpdateBuyerIDInOrder(Convert.ToInt32(ArrOrderId[i]), profileID, Utilities.getConnectionString());
                        new OrderFacade().UpdateOrderStatusByOrderID(Convert.ToInt32(ArrOrderId[i]), 1, profileID, Utilities.getConnectionString());

                        // The order is reloaded after the updates so the notification and emails
                        // use the buyer ID that was just written.
                        Order objOrder = new OrderFacade().GetOrderByID(Convert.ToInt32(ArrOrderId[i]), Utilities.getConnectionString());
                        User buyer = new UserFacade().GetUserByID((int)objOrder.buyerProfileID, Utilities.getConnectionString());
                        User seller = new UserFacade().GetUserByID((int)objOrder.sellerProfileID, Utilities.getConnectionString());
                        NewOrderNotification(seller, buyer, objOrder);

                        string PickUpDate = "";
                        // An unset pickup date stays at DateTime.MinValue, and the emails then get
                        // an empty pickup string instead of a date.
                        if (objOrder.PickUpDate != DateTime.MinValue)
                        {
                            PickUpDate = objOrder.PickUpDate.ToShortDateString() + " " + objOrder.PickUpTime;
                        }
                        //Send Nofitication Here...
                        SendNewOrderEmail(objOrder.buyerProfileID.Value, buyer.firstName, buyer.email, objOrder.orderID.Value, objOrder.price, PickUpDate, "MyOrder");
                        SendNewOrderEmail(objOrder.sellerProfileID.Value, seller.firstName, seller.email, objOrder.orderID.Value, objOrder.price, PickUpDate, "OrderReceived");
                    }

                }

                // Cleared once processed, so a later visit to Index does not update, notify or
                // email the same orders again.
                Session["CurrentOrderID"] = null;
            }

            // Pending package subscriptions use the same trailing-comma ID list and are assigned
            // to this profile, after which the list is cleared.
            if (Session["CurrentSubscriptionID"] != null)
            {

                string currentId = (string)Session["CurrentSubscriptionID"];
                currentId = currentId.TrimEnd(',');
                string[] Arr = currentId.Split(',');

                for (int j = 0; j < Arr.Length; j++)
                {
                    if (Arr[j] != "")
                    {

                        new PackageFacade().UpdatePackageSubscriptionProfileID(Convert.ToInt32(Arr[j]), profileID, Utilities.getConnectionString());

                    }

                }
                Session["CurrentSubscriptionID"] = null;
            }

            // The cart badge counts the comma-separated meal IDs and deal IDs together. For
            // example, "3,7" and "5" give a count of 3.
            if (Session["CartmealID"] != null)
            {
                ViewData["CartmealID"] = (string)Session["CartmealID"];
                cartCount = ViewData["CartmealID"].ToString().Split(',').Count();
            }
            if (Session["CartdealID"] != null)
            {
                ViewData["CartdealID"] = (string)Session["CartdealID"];
                cartCount = cartCount + ViewData["CartdealID"].ToString().Split(',').Count();
            }
            if (Session["RedirectPageFromEmail"] != null)
            {
                ViewData["RedirectPage"] = (string)Session["RedirectPageFromEmail"];
                Session["RedirectPageFromEmail"] = null;
            }
            // A Page argument is assigned after the email redirect, so it overrides any page
            // stored from an email link.
            if (!string.IsNullOrEmpty(Page))
            {
                ViewData["RedirectPage"] = Page;
            }
            ViewData["profilePhoto"] = objSeller.profilePhoto;
            // An inactive seller account is flagged for the view. The flag is set only when
            // inactive and left unset otherwise.
            if (!objSeller.isActive)
                ViewData["IsAccountActive"] = false;
            if (cartCount > 0)
                ViewData["CartItemsCount"] = cartCount;

            return View();
        }

        public async Task<ActionResult> Dashboard()
        {
            try
            {
                // Unlike Index, a missing session answers 401, because this action and the ones
                // below serve partial content and AJAX calls.
                Client userSessionObject = (Client)Session["ClientInfo"];
                if (userSessionObject == null)
                {
                    return new HttpStatusCodeResult(System.Net.HttpStatusCode.Unauthorized);
                }
                int profileID = userSessionObject.profileID;
                List<Country> objCountry = await Lookup.GetCountries();
                // Refreshes the same session keys that Index sets, so the dashboard also works
                // when it is opened without passing through Index.
                Seller objSeller = new SellerFacade().GetSellerByID(profileID, Utilities.getConnectionString());
                Session["FolderID"] = objSeller.FolderID;
                Session["SellerID"] = objSeller.sellerID;
                Session["logo"] = objSeller.logo;
                Session["regID"] = objSeller.registrationStatusID;
                ViewBag.profileID = profileID;
                return View();
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.BadRequest, ex.Message);
            }
        }

        public ActionResult Menu(int id = 0)
        {
            try
            {
                Client userSessionObject = (Client)Session["ClientInfo"];
                if (userSessionObject == null)
                {
                    return new HttpStatusCodeResult(System.Net.HttpStatusCode.Unauthorized);
                }
                int profileID = userSessionObject.profileID;
                SellerMenuViewModel model = new SellerMenuViewModel();
                model.SellerID = profileID;
                // FolderID comes from the session, so it is whatever Index or Dashboard stored
                // last, and it is null if neither has run in this session.
                model.FolderID = (string)Session["FolderID"];
                model.Seller = new SellerFacade().GetSellerByID(profileID, Utilities.getConnectionString());
                return View(model);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.BadRequest, ex.Message);
            }

        }

        public async Task<ActionResult> CreateFoodItem()
        {
            int sellerID = 0;
            List<Category> objCategory = new List<Category>();
            List<SubCategory> objSubCategory = new List<SubCategory>();
            List<MealType> objMealType = new List<MealType>();
            string FolderID = string.Empty;
            try
            {
                Client userSessionObject = (Client)Session["ClientInfo"];
                if (userSessionObject == null)
                {
                    return new HttpStatusCodeResult(System.Net.HttpStatusCode.Unauthorized);
                }
                // Meal types are cached per session under ListMealType. CreateFoodItem,
                // EditFoodItem and AddEditDeal share this cache, so the lookup runs once per
                // session.
                if (Session["ListMealType"] == null)
                {
                    objMealType = await Lookup.GetAllMealTypes();
                    Session["ListMealType"] = objMealType;
                }
                else
                {
                    objMealType = (List<MealType>)Session["ListMealType"];
                }
                int MealID = 0;
                int profileID = userSessionObject.profileID;
                sellerID = userSessionObject.profileID;
                FolderID = (string)Session["FolderID"];
                ViewBag.profileID = profileID;
                Meal objMeal = new Entity.Meal();
                objMeal.profileID = profileID;
                // A meal ID of 0 is passed to the view for a new meal. The posted form then
                // creates a new meal instead of updating one.
                ViewData["mealID"] = MealID;
                ViewData["ListMealType"] = objMealType;
                ViewData["folderID"] = FolderID;
                ViewData["sellerID"] = sellerID;
                objMeal.Categories = new LookupFacade().ListCategories(Utilities.getConnectionString());

                return View(objMeal);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.BadRequest, ex.Message);
            }
        }
        public async Task<ActionResult> EditFoodItem(int id)
        {
            int sellerID = 0;
            List<Category> objCategory = new List<Category>();
            List<SubCategory> objSubCategory = new List<SubCategory>();
            List<MealType> objMealType = new List<MealType>();
            string FolderID = string.Empty;
            try
            {
                Client userSessionObject = (Client)Session["ClientInfo"];
                if (userSessionObject == null)
                {
                    return new HttpStatusCodeResult(System.Net.HttpStatusCode.Unauthorized);
                }
                if (Session["ListMealType"] == null)
                {
                    objMealType = await Lookup.GetAllMealTypes();
                    Session["ListMealType"] = objMealType;
                }
                else
                {
                    objMealType = (List<MealType>)Session["ListMealType"];
                }
                int MealID = 0;
                int profileID = userSessionObject.profileID;
                sellerID = userSessionObject.profileID;
                FolderID = (string)Session["FolderID"];
                ViewBag.profileID = profileID;
                Meal objMeal = new Entity.Meal();
                objMeal.profileID = profileID;
                ViewData["mealID"] = MealID;
                ViewData["ListMealType"] = objMealType;
                ViewData["folderID"] = FolderID;
                ViewData["sellerID"] = sellerID;

                // The freshly built meal is replaced by the stored one, so its profileID and other
                // fields come from the database. The meal's gallery items and the category list
                // are then attached for the edit form.
                objMeal = new MealFacade().GetMealByID(id, Utilities.getConnectionString());
                objMeal.galleryItemList = new MealFacade().GetGalleryByMealID(id, Utilities.getConnectionString());
                objMeal.Categories = new LookupFacade().ListCategories(Utilities.getConnectionString());

                return View( objMeal);
            }

            catch (Exception ex)
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.BadRequest, ex.Message);
            } 
        }


        [System.Web.Mvc.HttpPost]
        public ActionResult CreateFoodItem(Meal obj)
        {
            try
            {
                Client userSessionObject = (Client)Session["ClientInfo"];
                // When mealID is greater than 0, the stored meal's owner must match the session
                // profile, or the request gets a 401. A null or 0 mealID fails the greater-than
                // test, so no lookup runs and the meal is treated as new.
                if (userSessionObject == null || (obj.mealID > 0 && new MealFacade().GetMealByID(obj.mealID.Value, Utilities.getConnectionString()).profileID != userSessionObject.profileID))
                {
                    return new HttpStatusCodeResult(System.Net.HttpStatusCode.Unauthorized);
                }
                // The owner and editor are always taken from the session, not from the posted
                // model.
                obj.modifiedBy = userSessionObject.profileID;
                obj.profileID = userSessionObject.profileID;
                // A posted "category" form field overrides whatever model binding put into
                // obj.category.
                if (Request.Form["category"] != null)
                    obj.category = Request.Form["category"];
                if (obj.mealID > 0)
                {
                    new MealFacade().UpdateMeal(obj, Utilities.getConnectionString());
                }
                else
                {
                    // A new meal gets the ID returned by the insert, so the JSON reply carries a
                    // usable ID for both new and updated meals.
                    obj.mealID = new MealFacade().InsertMeal(obj, Utilities.getConnectionString());
                }
                return Json(obj.mealID);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.BadRequest, ex.Message);
            }
        }
        public ActionResult UploadMealGallery()
        {
            try
            {
                Client userSessionObject = (Client)Session["ClientInfo"];
                if (userSessionObject == null)
                {
                    return new HttpStatusCodeResult(System.Net.HttpStatusCode.Unauthorized);
                }
                string fileName = string.Empty;

                // Only the last path segment of the posted FolderID is kept, so the uploads stay
                // within a single folder under uploads/Product. For example, "a/b" becomes "b" and
                // "../x" becomes "x".
                string FolderID = Path.GetFileName(Path.GetFullPath("/" + Request.Form["FolderID"]));
                int sellerID = 0;
                // Posted SellerID and MealID values may be comma-joined, and only the first entry
                // is used; for example, "42,42" gives 42. The seller then recorded on each gallery
                // row is the session profile ID.
                if (Request.Form["SellerID"] != null)
                {
                    string[] sellerid = Request.Form["SellerID"].ToString().Split(',');
                    sellerID = Convert.ToInt32(sellerid[0]);
                }
                sellerID = userSessionObject.profileID;
                int mealID = 0;
                if (Request.Form["MealID"] != null)
                {
                    string[] mealid = Request.Form["MealID"].ToString().Split(',');
                    mealID = Convert.ToInt32(mealid[0]);
                }
                for (int i = 0; i < Request.Files.Count; i++)
                {
                    var file = Request.Files;
                    var curFile = file[i];
                    if (curFile != null)
                    {
                        // Empty files and files whose lower-cased extension is not in the image
                        // list are skipped without error, and the action still returns true.
                        if (curFile.ContentLength > 0)
                        {
                            var fileExtension = Path.GetExtension(curFile.FileName).ToLower();
                            var validImageFormat = new string[] { ".jpg", ".gif", ".png", ".bmp", ".jpeg" };
                            bool isValideFile = false;
                            foreach (string fileformat in validImageFormat)
                            {
                                if (fileExtension == fileformat) isValideFile = true;
                            }

                            if (isValideFile)
                            {
                                // A millisecond timestamp is prefixed to the name and spaces are
                                // removed, so "my dish.jpg" becomes the 17-digit timestamp
                                // followed by "mydish.jpg". This keeps repeated uploads of the
                                // same file from overwriting each other.
                                string currentDate = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                                string FileName = currentDate + Path.GetFileName(curFile.FileName);
                                fileName = FileName.Replace(" ", string.Empty);
                                string filePath = Path.Combine(Server.MapPath("~/uploads/Product/" + FolderID + "/"),
                                                             fileName);
                                // Creating the thumbnail folders also creates the FolderID folder
                                // above them, which SaveAs needs to exist before it can write the
                                // original file.
                                if (!Directory.Exists(Server.MapPath("~/uploads/Product/" + FolderID + "/thumb-60/")))
                                {
                                    Directory.CreateDirectory(Server.MapPath("~/uploads/Product/" + FolderID + "/thumb-60/"));
                                }
                                if (!Directory.Exists(Server.MapPath("~/uploads/Product/" + FolderID + "/thumb-200/")))
                                {
                                    Directory.CreateDirectory(Server.MapPath("~/uploads/Product/" + FolderID + "/thumb-200/"));
                                }
                                curFile.SaveAs(filePath);
                                //Create Thumb Image
                                global::Utilities.Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/Product/" + FolderID + "/") + fileName, Server.MapPath("~/Uploads/Product/" + FolderID + "/thumb-60/") + fileName, 80);
                                global::Utilities.Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/Product/" + FolderID + "/") + fileName, Server.MapPath("~/Uploads/Product/" + FolderID + "/thumb-200/") + fileName, 200);

                                // Each accepted file gets its own gallery row linked to the posted
                                // meal ID. The title keeps the client's original file name, while
                                // filename holds the stored name.
                                Gallery gallery = new Gallery();
                                gallery.galleryTypeID = 1;
                                gallery.filename = fileName;
                                gallery.mealID = mealID;
                                gallery.sellerID = sellerID;
                                gallery.title = curFile.FileName;
                                new MealFacade().InsertGallery(gallery, Utilities.getConnectionString());
                            }
                        }
                    }
                }

                return Json(true);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.BadRequest, ex.Message);
            }
        }


        [System.Web.Mvc.HttpGet]
        public ActionResult GetMealGallery(int id)
        {
            try
            {
                Client userSessionObject = (Client)Session["ClientInfo"];
                if (userSessionObject == null)
                {
                    return new HttpStatusCodeResult(System.Net.HttpStatusCode.Unauthorized);
                }
                // MVC refuses JSON replies to GET requests unless AllowGet is passed, so the
                // gallery list needs it here.
                return Json(new MealFacade().GetGalleryByMealID(id, Utilities.getConnectionString()), JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.BadRequest, ex.Message);
            }
        }
        [System.Web.Mvc.HttpPost]
        public ActionResult RemoveMealFileFromServer(int id)
        {
            try
            {
                Client userSessionObject = (Client)Session["ClientInfo"];
                if (userSessionObject == null)
                {
                    return new HttpStatusCodeResult(System.Net.HttpStatusCode.Unauthorized);
                }
                // The && short-circuits: the gallery item is deleted only when its owner is the
                // session profile. Otherwise the reply is false and nothing is deleted.
                var deleted = new MealFacade().GetGalleryItemOwnerID(id, Utilities.getConnectionString()) == userSessionObject.profileID && new MealFacade().DeleteMealGalleryItem(id, Utilities.getConnectionString());
                return Json(deleted);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.BadRequest, ex.Message);
            }
        }


        public async Task<ActionResult> AddEditDeal(int id = 0)
        {
            int sellerID = 0;
            List<Meal> objMeal = new List<Meal>();
            List<MealType> objMealType = new List<MealType>();
            string FolderID = string.Empty;
            try
            {
                Client userSessionObject = (Client)Session["ClientInfo"];
                if (userSessionObject == null)
                {
                    return new HttpStatusCodeResult(System.Net.HttpStatusCode.Unauthorized);
                }
                if (Session["ListMealType"] == null)
                {
                    objMealType = await Lookup.GetAllMealTypes();
                    Session["ListMealType"] = objMealType;
                }
                else
                {
                    objMealType = (List<MealType>)Session["ListMealType"];
                }
                int DealID = 0;
                int profileID = userSessionObject.profileID;
                sellerID = userSessionObject.profileID;
                // Loads the seller's meals so they can be picked as deal items. Each meal gets its
                // first gallery image, or an empty Gallery when it has none, so the view can read
                // gallery fields without a null check.
                objMeal = new MealFacade().ListMealBySellerID(profileID, Utilities.getConnectionString());
                foreach (var meal in objMeal)
                {
                    meal.gallery = new MealFacade().GetGalleryByMealID(meal.mealID.Value, Utilities.getConnectionString()).FirstOrDefault();
                    if (meal.gallery == null)
                        meal.gallery = new Gallery();
                }
                FolderID = (string)Session["FolderID"];
                ViewBag.profileID = profileID;
                Deal objDeal = new Deal();
                // For an existing deal, the item meal IDs are joined with a trailing comma, for
                // example "4,9,". This is the same format CreateFoodDeal splits, with empty
                // entries skipped.
                if (id > 0)
                {
                    objDeal = new DealFacade().GetDealByID(id, Utilities.getConnectionString());
                    objDeal.dealItemList = new DealFacade().ListDealItemsByDealID(id, Utilities.getConnectionString());
                    objDeal.MealItemIds = "";
                    foreach (DealItem deal in objDeal.dealItemList)
                    {
                        objDeal.MealItemIds += deal.mealID.ToString() + ",";
                    }
                }
                objDeal.profileID = profileID;
                ViewData["sellerMealItems"] = objMeal;
                ViewData["dealID"] = DealID;
                ViewData["ListMealType"] = objMealType;
                ViewData["folderID"] = FolderID;
                ViewData["sellerID"] = sellerID;
                objDeal.Categories = new LookupFacade().ListCategories(Utilities.getConnectionString());
                // Both new and existing deals render the CreateNewDeal view.
                return View("CreateNewDeal", objDeal);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.BadRequest, ex.Message);
            }
        }
        [System.Web.Mvc.HttpPost]
        public ActionResult CreateFoodDeal(Deal obj)
        {
            try
            {
                Client userSessionObject = (Client)Session["ClientInfo"];
                // Same ownership rule as meals: a deal ID greater than 0 must belong to the
                // session profile, and a null or 0 ID creates a new deal.
                if (userSessionObject == null || (obj.dealID > 0 && new DealFacade().GetDealByID(obj.dealID.Value, Utilities.getConnectionString()).profileID != userSessionObject.profileID))
                {
                    return new HttpStatusCodeResult(System.Net.HttpStatusCode.Unauthorized);
                }
                obj.modifiedBy = userSessionObject.profileID;
                obj.profileID = userSessionObject.profileID;

                DealFacade dealFacade = new DealFacade();
                if (Request.Form["category"] != null)
                    obj.category = Request.Form["category"];
                if (obj.dealID > 0)
                {
                    dealFacade.UpdateDeal(obj, Utilities.getConnectionString());
                }
                else
                {
                    // The new deal ID is written back onto obj before the items are saved, so each
                    // DealItem below links to it.
                    obj.dealID = dealFacade.InsertDeal(obj, Utilities.getConnectionString());
                }
                DealItem objItem = new Entity.DealItem();
                // MealItemIds is split on commas and blank entries are skipped, so "4,9," inserts
                // two items. A missing MealItemIds makes Split throw, and the catch returns 400.
                string[] itemID = obj.MealItemIds.Split(',');
                for (int i = 0; i < itemID.Length; i++)
                {
                    if (itemID[i] != "")
                    {
                        objItem = new DealItem();
                        objItem.mealID = Convert.ToInt32(itemID[i]);
                        objItem.dealID = obj.dealID;
                        objItem.itemID = dealFacade.InsertDealItem(objItem, Utilities.getConnectionString());
                    }
                }
                // When the deal is marked as deal of the day, its ID is passed to
                // ChangeAllDealoftheDay after the deal and its items are saved.
                if (obj.isDealOftheDay)
                {
                    dealFacade.ChangeAllDealoftheDay(Convert.ToInt32(obj.dealID), Utilities.getConnectionString());
                }
                return Json(obj.dealID);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.BadRequest, ex.Message);
            }
        }


    }
}
