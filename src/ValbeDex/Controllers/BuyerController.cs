/*
 * Serves the buyer area of the site: the profile picture upload, buyer registration and profile
 * save, and the dashboard, orders, favourites and notifications pages, together with the JSON and
 * DataTables endpoints those pages call. Most actions read the signed-in buyer from
 * Session["ClientInfo"], and the page actions redirect to Home when it is missing. The data
 * endpoints take the buyer's profileID from that session object rather than trusting a posted id,
 * and fall back to 0 when there is no session. Lookups, orders, favourites and notices come from
 * ServiceLink calls. The page actions copy session values such as countryID, currency, unit and
 * halal into ViewBag for their views. SaveBuyerProfile is the one step that writes
 * Session["ClientInfo"], so it must run before the other buyer pages can load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.IO;
using System.Threading.Tasks;
using ServiceLink;
using Utilities;
using Utilities.ExceptionHandler;
using Entity;
using System.Web.UI;
using Newtonsoft.Json.Linq;
using ValbeDex.Models;
using System.Web.Hosting;
using ValbeDex.Helpers.Filters;
using DataTables.AspNet.Core;
using DataTables.AspNet.Mvc5;
namespace ValbeDex.Controllers
{
    /// <summary>
    /// The filter attribute names LoginFilterAttribute for exclusion. The actions below do their
    /// own check of Session["ClientInfo"] instead of relying on a shared login filter.
    /// </summary>
    [ExcludeFilterAttribute(typeof(LoginFilterAttribute))]
    public class BuyerController : Controller
    {
        // GET: Buyer
        public ActionResult Index()
        {
            // The controller has no page of its own at its root, so visitors are sent to the home
            // page.
            return RedirectToAction("Index", "Home");
        }

        #region upload profile pic
        /// <summary>
        /// Takes the first posted file, accepts it only by extension, saves it under
        /// ~/uploads/ProfilePictures with a timestamp prefix, builds 70px and 200px square
        /// thumbnails, and returns the stored file name as JSON. The name is an empty string when
        /// nothing was saved.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult UploadProfilePic(string FolderID)
        {
            string fileName = string.Empty;
            // Only files[0] is handled; any further files in the same request are ignored.
            if (Request.Files.Count > 0)
            {
                HttpFileCollectionBase files = Request.Files;
                HttpPostedFileBase file = files[0];
                if (file != null)
                {

                    if (file.ContentLength > 0)
                    {
                        // The extension is lower-cased before the check, so "photo.JPG" passes as
                        // ".jpg", while ".jpeg" or a file with no extension leaves blnValidFile
                        // false and nothing is saved.
                        string ext = System.IO.Path.GetExtension(file.FileName).ToLower();
                        string[] allowedFileTypes = { ".jpg", ".gif", ".png", ".bmp" };
                        bool blnValidFile = false;

                        foreach (string t in allowedFileTypes)
                        {
                            if (ext == t) blnValidFile = true;
                        }
                        if (blnValidFile)
                        {
                            // A 17-digit timestamp (year through milliseconds) is put in front of
                            // the original name, so two uploads of the same file name in different
                            // milliseconds get different stored names.
                            string timeTicks = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                            string _FileName = timeTicks + System.IO.Path.GetFileName(file.FileName);


                            // Spaces are removed after the prefix is added. For example, "my
                            // pic.png" becomes the 17 digits followed by "mypic.png", and this
                            // same name is used for the original and both thumbnails.
                            fileName = _FileName.Replace(" ", string.Empty);
                            string path = System.IO.Path.Combine(Server.MapPath("~/uploads/ProfilePictures"), fileName);

                            // Directory.CreateDirectory also creates missing parent folders, so
                            // creating thumb-70 makes sure the ProfilePictures folder exists
                            // before SaveAs writes into it.
                            if (!Directory.Exists(Server.MapPath("~/uploads/ProfilePictures/thumb-70/")))
                            {
                                Directory.CreateDirectory(Server.MapPath("~/uploads/ProfilePictures/thumb-70/"));
                            }
                            if (!Directory.Exists(Server.MapPath("~/uploads/ProfilePictures/thumb-200/")))
                            {
                                Directory.CreateDirectory(Server.MapPath("~/uploads/ProfilePictures/thumb-200/"));
                            }


                            // The original must be on disk first, because both thumbnail calls
                            // read it from the ProfilePictures folder.
                            file.SaveAs(path);
                            Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/ProfilePictures/") + fileName,
                                Server.MapPath("~/Uploads/ProfilePictures/thumb-70/") + fileName, 70);
                            Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/ProfilePictures/") + fileName,
                                Server.MapPath("~/Uploads/ProfilePictures/thumb-200/") + fileName, 200);
                        }
                    }
                }

            }
            return Json(fileName);
        }
        #endregion
        #region buyer registration
        /// <summary>
        /// Shows the registration form for a given profile id. The id is converted with
        /// Convert.ToInt32, so a null id becomes 0 and redirects to Home, while non-numeric text
        /// throws a FormatException.
        /// </summary>
        public async Task<ActionResult> Registration(string id)
        {
            int profileID = Convert.ToInt32(id);
            List<Country> objCountry = new List<Country>();
            List<City> objCity = new List<City>();
            List<Title> objTitle = new List<Title>();
            List<Gender> objGender = new List<Gender>();
            List<MaritalStatus> objMaritalStatus = new List<MaritalStatus>();
            List<AddressType> objAddressType = new List<AddressType>();
            int countryID = 0;
            // Session values are stored as object, so the cast unboxes; the stored value must be
            // an int or the cast throws.
            if (Session["countryID"] != null)
            {
                countryID = (int)Session["countryID"];
            }
            // The lookup lists for the form's dropdowns are loaded only for a positive id;
            // otherwise no service calls are made.
            if (profileID > 0)
            {
                objCountry = await Lookup.GetCountries();
                objCity = await Lookup.GetCities();
                objTitle = await Lookup.GetProfileTitles();
                objGender = await Lookup.GetGenders();
                objMaritalStatus = await Lookup.GetMaritalStatus();
                objAddressType = await Lookup.GetAddressTypes();


                ViewBag.CountryID = countryID;
                ViewBag.profileID = profileID;
                ViewBag.ListCountries = objCountry;
                ViewBag.ListCities = objCity;
                ViewBag.ListTitles = objTitle;
                ViewBag.ListGenders = objGender;
                ViewBag.ListMaritalStatus = objMaritalStatus;
                ViewBag.ListAddressType = objAddressType;
                return View();
            }
            return RedirectToAction("Index", "Home");
        }
        #endregion

        #region SaveBuyerProfile
        /// <summary>
        /// Saves the posted buyer profile, reloads the stored buyer, and puts it into
        /// Session["ClientInfo"] so later buyer pages treat the user as signed in.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public async Task<JsonResult> SaveBuyerProfile(Client objUser)
        {
            string result = string.Empty;
            Client buyerObject = new Client();
            Client userSessionObject = (Client)Session["ClientInfo"];
            // The profile id never comes from the form. It comes from the signed-in client, or
            // during sign-up from Session["JoinedProfileID"]; Convert.ToInt32 turns a missing
            // value into 0.
            objUser.profileID = userSessionObject != null ? userSessionObject.profileID : Convert.ToInt32(Session["JoinedProfileID"]);
            objUser.isActive = true;
            try
            {
                result = await ClientRegistration.SaveBuyerInfo(objUser);
                // The buyer is reloaded after the save, so the session holds what the service
                // stored rather than the posted object.
                buyerObject = await Buyer.GetUserObjectByID(objUser.profileID);
                // The session copy is marked as a buyer (isSeller false) no matter what the reload
                // returned.
                buyerObject.isSeller = false;
                Session["ClientInfo"] = buyerObject;
                bool sendEmail = SendBuyerRegistrationEmail(buyerObject.phoneNumber, buyerObject.username, buyerObject.email);
            }
            catch (Exception)
            {

            }
            var jsonResult = Json(new { savedBuyerProfileResult = (result) });
            // The default JsonResult length limit is raised to the maximum so large payloads are
            // not cut off; the same pattern is repeated in the JSON endpoints below.
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }
        #endregion



        #region Dashboard
        /// <summary>
        /// Builds the buyer dashboard page from the session client and session settings. The id
        /// argument is not read.
        /// </summary>
        public async Task<ActionResult> Dashboard(string id)
        {
            try
            {
                int countryID = 0;
                string currency = string.Empty;
                string unit = string.Empty;
                bool isHalal = false;
                Client userSessionObject = (Client)Session["ClientInfo"];
                if (userSessionObject == null)
                {
                    return RedirectToAction("index", "Home");
                }
                int profileID = userSessionObject.profileID;
                int sellerID = 0;
                List<Country> objCountry = new List<Country>();
                List<Category> objCategory = new List<Category>();
                objCountry = await Lookup.GetCountries();
                // The full category list is loaded from the service once per session and then
                // reused from Session["ListCategoryInfo"] on later dashboard visits.
                if (Session["ListCategoryInfo"] == null)
                {
                    objCategory = await Lookup.GetAllCategories();
                    Session["ListCategoryInfo"] = objCategory;
                }
                else
                {
                    objCategory = (List<Category>)Session["ListCategoryInfo"];
                }
                // Each session value keeps its default (0, empty string or false) when its key is
                // absent. A value of the wrong type makes the cast throw, and the catch below
                // still returns the view with only part of ViewBag filled.
                if (Session["SellerID"] != null)
                {
                    sellerID = (int)Session["SellerID"];
                }
                if (Session["countryID"] != null)
                {
                    countryID = (int)Session["countryID"];
                }
                if (Session["currency"] != null)
                {
                    currency = (string)Session["currency"];
                }
                if (Session["unit"] != null)
                {
                    unit = (string)Session["unit"];
                }
                if (Session["halal"] != null)
                {
                    isHalal = (bool)Session["halal"];
                }
                ViewBag.CountryID = countryID;
                ViewBag.Currency = currency;
                ViewBag.unit = unit;
                ViewBag.halal = isHalal;
                ViewBag.ListCategories = objCategory;
                ViewBag.description = userSessionObject.description;
                ViewBag.profileID = userSessionObject.profileID;
                ViewBag.photo = userSessionObject.profilePhoto;
                ViewBag.username = userSessionObject.username;
                ViewBag.sellerID = sellerID;
            }
            catch (Exception)
            {

            }
            return View();
        }

        /// <summary>
        /// Shows the edit-profile form with the same dropdown lists as Registration, but takes the
        /// profile id from the session client instead of the URL.
        /// </summary>
        public async Task<ActionResult> EditProfile()
        {
            List<Country> objCountry = new List<Country>();
            List<City> objCity = new List<City>();
            List<Title> objTitle = new List<Title>();
            List<Gender> objGender = new List<Gender>();
            List<MaritalStatus> objMaritalStatus = new List<MaritalStatus>();
            List<AddressType> objAddressType = new List<AddressType>();

            try
            {
                Client userSessionObject = (Client)Session["ClientInfo"];
                if (userSessionObject == null)
                {
                    return RedirectToAction("index", "Home");
                }
                int profileID = userSessionObject.profileID;
                int countryID = 0;
                if (Session["countryID"] != null)
                {
                    countryID = (int)Session["countryID"];
                }


                objCountry = await Lookup.GetCountries();
                objCity = await Lookup.GetCities();
                objTitle = await Lookup.GetProfileTitles();
                objGender = await Lookup.GetGenders();
                objMaritalStatus = await Lookup.GetMaritalStatus();
                objAddressType = await Lookup.GetAddressTypes();

                ViewBag.CountryID = countryID;
                ViewBag.profileID = userSessionObject.profileID;
                ViewBag.ListCountries = objCountry;
                ViewBag.ListCities = objCity;
                ViewBag.ListTitles = objTitle;
                ViewBag.ListGenders = objGender;
                ViewBag.ListMaritalStatus = objMaritalStatus;
                ViewBag.photo = userSessionObject.profilePhoto;
                ViewBag.ListAddressType = objAddressType;
            }
            catch (Exception)
            {

            }
            return View();

        }

        /// <summary>
        /// Returns the signed-in buyer's profile as JSON for the edit form. The id argument is not
        /// read; without a session the lookup is made with ID 0.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetProfileInformation(string id)
        {
            int ID = 0;
            Client userSessionObject = (Client)Session["ClientInfo"];
            if (userSessionObject != null)
            {
                ID = userSessionObject.profileID;
            }
            Profile profile = new Profile();
            try
            {
                profile = await Buyer.GetUserByID(ID);
                // DOB is also sent as .NET ticks (100 ns units since 0001-01-01). A null DOB
                // converts to DateTime.MinValue and gives 0 ticks. If the service returns null,
                // the assignment throws and profileInfo is sent as null.
                profile.DOBTicks = Convert.ToDateTime(profile.DOB).Ticks;
            }
            catch (Exception)
            {

            }
            var jsonResult = Json(new { profileInfo = (profile) });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        #endregion



        /// <summary>
        /// Records a rating for an order. The posted buyerID is overwritten with the session
        /// profile id, or 0 without a session, so a client cannot rate as another buyer.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> AddOrderRating(int orderID, int buyerID, int rating)
        {
            string result = string.Empty;
            Client userSessionObject = (Client)Session["ClientInfo"];
            buyerID = userSessionObject != null ? userSessionObject.profileID : 0;
            try
            {
                result = await ServiceLink.Order.AddOrderRating(orderID, buyerID, rating);
            }
            catch (Exception)
            {

            }
            var jsonResult = Json(new { orderRatingResult = (result) });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Returns the order list for the dashboard. Without a session it asks the service for
        /// buyer 0, and on any exception it returns an empty list.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetBuyerDashboardOrders()
        {
            int buyerID = 0;
            List<Entity.Order> result = new List<Entity.Order>();
            try
            {
                Client userSessionObject = (Client)Session["ClientInfo"];
                if (userSessionObject != null)
                {
                    buyerID = userSessionObject.profileID;
                }

                result = await ServiceLink.Order.GetBuyerDashboardOrders(buyerID);
            }
            catch (Exception)
            {

            }
            var jsonResult = Json(new { orderResult = (result) });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// Adds a seller to the buyer's favourites. As in AddOrderRating, the posted buyerID is
        /// replaced by the session profile id.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> AddFavourites(int sellerID, int buyerID)
        {
            string result = string.Empty;
            Client userSessionObject = (Client)Session["ClientInfo"];
            buyerID = userSessionObject != null ? userSessionObject.profileID : 0;
            try
            {
                result = await ServiceLink.UserFavourites.AddFavourites(sellerID, buyerID);
            }
            catch (Exception)
            {

            }
            var jsonResult = Json(new { favouritesResult = (result) });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }


        /// <summary>
        /// Returns the sellers the signed-in buyer has marked as favourites; the list is empty if
        /// the call fails.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetBuyerFavourites()
        {
            int buyerID = 0;
            List<Seller> result = new List<Seller>();
            try
            {
                Client userSessionObject = (Client)Session["ClientInfo"];
                if (userSessionObject != null)
                {
                    buyerID = userSessionObject.profileID;
                }

                result = await ServiceLink.UserFavourites.GetBuyerFavourites(buyerID);
            }
            catch (Exception)
            {

            }
            var jsonResult = Json(new { favouritesResult = (result) });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        #region Order


        /// <summary>
        /// Server-side DataTables source for the order history grid. It turns the paging, search
        /// and sort state of the grid into an OrderSearchModel, and of the extra arguments only
        /// sellerID, statusID, ratingID and orderDate are applied.
        /// </summary>
        public async Task<ActionResult> GetOrderHistory(IDataTablesRequest request, string searchText, string buyerID, string sellerID, string statusID, string ratingID, DateTime? orderDate)
        {
            DataTablesResponse response = DataTablesResponse.Create(request, "");
            try
            {
                Client userSessionObject = (Client)Session["ClientInfo"];
                if (userSessionObject == null)
                {
                    return RedirectToAction("index", "Home");
                }
                OrderSearchModel orderSearch = new OrderSearchModel();
                // Integer division maps the row offset to a 1-based page: Start 20 with Length 10
                // gives 20/10+1 = 3. A Length of 0 throws a DivideByZeroException, which ends in
                // the error JSON below.
                orderSearch.PageNumber = (request.Start / request.Length) + 1;//<< calculating the current page
                orderSearch.PageSize = request.Length;
                //<< Page Size configured in the server side DataTables control (defaults to 10). If 
                // you change the page size of the table to 20, for example, your API call will be 
                // made requesting 20 records.
                orderSearch.SortColumn = "displayTitle";
                orderSearch.SearchedFilterText = request.Search.Value;
                // The buyer filter always comes from the session, not from the buyerID argument.
                orderSearch.buyerID = userSessionObject.profileID;
                // Empty filters become 0; non-numeric text makes Int32.Parse throw, which is
                // reported through the catch.
                orderSearch.sellerID = (string.IsNullOrEmpty(sellerID) ? 0 : Int32.Parse(sellerID));
                orderSearch.ratingID = (string.IsNullOrEmpty(ratingID) ? 0 : Int32.Parse(ratingID));
                orderSearch.OrderStatusID = (string.IsNullOrEmpty(statusID) ? 0 : Int32.Parse(statusID));
                // The date is passed through unchanged, so a null date stays null.
                orderSearch.OrderDate = orderDate == null ? new DateTime?() : orderDate;
                // SingleOrDefault allows at most one sorted column. Sorting on two columns at once
                // throws an InvalidOperationException and returns the error JSON.
                var sortDetails = request.Columns.Where(x => x.Sort != null)
                    .Select(y => new DataTableSorting()
                    {
                        Direction = y.Sort.Direction == SortDirection.Ascending ? SortingDirection.Ascending : SortingDirection.Descending,
                        Column = y.Field
                    }).SingleOrDefault();

                // Only a sort on "displayTitle" changes the sort settings; any other column keeps
                // the default column and direction.
                if (sortDetails != null)
                {
                    switch (sortDetails.Column)
                    {
                        case "displayTitle":
                            orderSearch.SortColumn = " displayTitle";
                            orderSearch.SortDirection = sortDetails.Direction;
                            break;
                    }
                }

                var orderList = await ServiceLink.Order.GetAllClientOrders(orderSearch);
                // Each returned row carries the overall match count in TotalRecords, so the first
                // row gives DataTables its total and filtered counts. An empty page reports 0 for
                // both.
                response = DataTablesResponse.Create(request, orderList.Count > 0 ? orderList[0].TotalRecords : orderList.Count,
                    orderList.Count > 0 ? orderList[0].TotalRecords : orderList.Count, orderList);
            }
            catch (Exception ex)
            {
                ExceptionLog.SaveLog(ex);
                // Errors are logged and returned as a JSON-encoded string holding an ERROR
                // property instead of the DataTables response shape.
                return Json(JObject.FromObject(new { ERROR = ex.Message }).ToString(), JsonRequestBehavior.AllowGet);
            }
            return new DataTablesJsonResult(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Renders the buyer orders page from the session client and settings, like Dashboard.
        /// ListCategories is left as an empty list here, and id is not read.
        /// </summary>
        public async Task<ActionResult> BuyerOrders(string id)
        {
            try
            {
                int countryID = 0;
                string currency = string.Empty;
                string unit = string.Empty;
                bool isHalal = false;
                Client userSessionObject = (Client)Session["ClientInfo"];
                if (userSessionObject == null)
                {
                    return RedirectToAction("index", "Home");
                }
                int profileID = userSessionObject.profileID;
                int sellerID = 0;
                List<Country> objCountry = new List<Country>();
                List<Category> objCategory = new List<Category>();
                objCountry = await Lookup.GetCountries();
                if (Session["SellerID"] != null)
                {
                    sellerID = (int)Session["SellerID"];
                }
                if (Session["countryID"] != null)
                {
                    countryID = (int)Session["countryID"];
                }
                if (Session["currency"] != null)
                {
                    currency = (string)Session["currency"];
                }
                if (Session["unit"] != null)
                {
                    unit = (string)Session["unit"];
                }
                if (Session["halal"] != null)
                {
                    isHalal = (bool)Session["halal"];
                }
                ViewBag.CountryID = countryID;
                ViewBag.Currency = currency;
                ViewBag.unit = unit;
                ViewBag.halal = isHalal;
                ViewBag.ListCategories = objCategory;
                ViewBag.description = userSessionObject.description;
                ViewBag.profileID = userSessionObject.profileID;
                ViewBag.photo = userSessionObject.profilePhoto;
                ViewBag.username = userSessionObject.username;
                ViewBag.sellerID = sellerID;
            }
            catch (Exception)
            {

            }
            return View();
        }

        /// <summary>
        /// Renders one order's detail page and passes the order id to the view. A non-numeric id
        /// throws in Int32.Parse before the session check; the catch then returns the view without
        /// a ViewBag.id.
        /// </summary>
        public async Task<ActionResult> OrderDetail(string id)
        {
            try
            {
                int countryID = 0;
                string currency = string.Empty;
                string unit = string.Empty;
                bool isHalal = false;
                int OrderID = Int32.Parse(id);
                Client userSessionObject = (Client)Session["ClientInfo"];
                if (userSessionObject == null)
                {
                    return RedirectToAction("index", "Home");
                }
                int profileID = userSessionObject.profileID;
                int sellerID = 0;
                List<Country> objCountry = new List<Country>();
                List<Category> objCategory = new List<Category>();
                objCountry = await Lookup.GetCountries();
                if (Session["SellerID"] != null)
                {
                    sellerID = (int)Session["SellerID"];
                }
                if (Session["countryID"] != null)
                {
                    countryID = (int)Session["countryID"];
                }
                if (Session["currency"] != null)
                {
                    currency = (string)Session["currency"];
                }
                if (Session["unit"] != null)
                {
                    unit = (string)Session["unit"];
                }
                if (Session["halal"] != null)
                {
                    isHalal = (bool)Session["halal"];
                }
                ViewBag.CountryID = countryID;
                ViewBag.Currency = currency;
                ViewBag.unit = unit;
                ViewBag.halal = isHalal;
                ViewBag.ListCategories = objCategory;
                ViewBag.description = userSessionObject.description;
                ViewBag.profileID = userSessionObject.profileID;
                ViewBag.photo = userSessionObject.profilePhoto;
                ViewBag.username = userSessionObject.username;
                ViewBag.sellerID = sellerID;
                ViewBag.id = OrderID;
            }
            catch (Exception)
            {

            }
            return View();
        }

        #endregion
        #region Favourite

        /// <summary>
        /// Renders the favourites page with the same session-driven ViewBag values as BuyerOrders.
        /// Its grid data comes from GetAllFavourites.
        /// </summary>
        public async Task<ActionResult> Favourites()
        {
            try
            {
                int countryID = 0;
                string currency = string.Empty;
                string unit = string.Empty;
                bool isHalal = false;
                Client userSessionObject = (Client)Session["ClientInfo"];
                if (userSessionObject == null)
                {
                    return RedirectToAction("index", "Home");
                }
                int profileID = userSessionObject.profileID;
                int sellerID = 0;
                List<Country> objCountry = new List<Country>();
                List<Category> objCategory = new List<Category>();
                objCountry = await Lookup.GetCountries();
                if (Session["SellerID"] != null)
                {
                    sellerID = (int)Session["SellerID"];
                }
                if (Session["countryID"] != null)
                {
                    countryID = (int)Session["countryID"];
                }
                if (Session["currency"] != null)
                {
                    currency = (string)Session["currency"];
                }
                if (Session["unit"] != null)
                {
                    unit = (string)Session["unit"];
                }
                if (Session["halal"] != null)
                {
                    isHalal = (bool)Session["halal"];
                }
                ViewBag.CountryID = countryID;
                ViewBag.Currency = currency;
                ViewBag.unit = unit;
                ViewBag.halal = isHalal;
                ViewBag.ListCategories = objCategory;
                ViewBag.description = userSessionObject.description;
                ViewBag.profileID = userSessionObject.profileID;
                ViewBag.photo = userSessionObject.profilePhoto;
                ViewBag.username = userSessionObject.username;
                ViewBag.sellerID = sellerID;
            }
            catch (Exception)
            {

            }
            return View();
        }

        /// <summary>
        /// Server-side DataTables source for the favourites grid. The page is worked out the same
        /// way as in GetOrderHistory, and the buyer comes only from the session.
        /// </summary>
        public async Task<ActionResult> GetAllFavourites(IDataTablesRequest request, string searchText, string buyerID)
        {
            DataTablesResponse response = DataTablesResponse.Create(request, "");
            try
            {
                FavouriteSearchModel favouriteSearch = new FavouriteSearchModel();
                favouriteSearch.PageNumber = (request.Start / request.Length) + 1;//<< calculating the current page
                favouriteSearch.PageSize = request.Length;
                //<< Page Size configured in the server side DataTables control (defaults to 10). If 
                // you change the page size of the table to 20, for example, your API call will be 
                // made requesting 20 records.
                favouriteSearch.SortColumn = "userfavouriteID";
                favouriteSearch.SearchedFilterText = request.Search.Value;
                Client userSessionObject = (Client)Session["ClientInfo"];
                favouriteSearch.buyerID = userSessionObject != null ? userSessionObject.profileID : 0;
                var sortDetails = request.Columns.Where(x => x.Sort != null)
                    .Select(y => new DataTableSorting()
                    {
                        Direction = y.Sort.Direction == SortDirection.Ascending ? SortingDirection.Ascending : SortingDirection.Descending,
                        Column = y.Field
                    }).SingleOrDefault();

                // Only a grid sort on "Title" changes the sort settings; otherwise the default
                // "userfavouriteID" column is used.
                if (sortDetails != null)
                {
                    switch (sortDetails.Column)
                    {
                        case "Title":
                            favouriteSearch.SortColumn = " title";
                            favouriteSearch.SortDirection = sortDetails.Direction;
                            break;
                    }
                }

                var favourites = await ServiceLink.UserFavourites.GetBuyerAllFavourites(favouriteSearch);
                // Totals come from the first row's TotalRecords, as in GetOrderHistory; an empty
                // result reports 0.
                response = DataTablesResponse.Create(request, favourites.Count > 0 ? favourites[0].TotalRecords : favourites.Count,
                    favourites.Count > 0 ? favourites[0].TotalRecords : favourites.Count, favourites);
            }
            catch (Exception ex)
            {
                ExceptionLog.SaveLog(ex);
                return Json(JObject.FromObject(new { ERROR = ex.Message }).ToString(), JsonRequestBehavior.AllowGet);
            }
            return new DataTablesJsonResult(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Notification
        /// <summary>
        /// Renders the notifications page with the same ViewBag values as the other buyer pages,
        /// plus regID set to 0.
        /// </summary>
        public async Task<ActionResult> Notification()
        {
            try
            {
                int countryID = 0;
                string currency = string.Empty;
                string unit = string.Empty;
                bool isHalal = false;
                Client userSessionObject = (Client)Session["ClientInfo"];
                if (userSessionObject == null)
                {
                    return RedirectToAction("index", "Home");
                }
                int profileID = userSessionObject.profileID;
                int sellerID = 0;
                List<Country> objCountry = new List<Country>();
                List<Category> objCategory = new List<Category>();
                objCountry = await Lookup.GetCountries();
                if (Session["SellerID"] != null)
                {
                    sellerID = (int)Session["SellerID"];
                }
                if (Session["countryID"] != null)
                {
                    countryID = (int)Session["countryID"];
                }
                if (Session["currency"] != null)
                {
                    currency = (string)Session["currency"];
                }
                if (Session["unit"] != null)
                {
                    unit = (string)Session["unit"];
                }
                if (Session["halal"] != null)
                {
                    isHalal = (bool)Session["halal"];
                }
                int regID = 0;
                ViewBag.regID = regID;
                ViewBag.CountryID = countryID;
                ViewBag.Currency = currency;
                ViewBag.unit = unit;
                ViewBag.halal = isHalal;
                ViewBag.ListCategories = objCategory;
                ViewBag.description = userSessionObject.description;
                ViewBag.profileID = userSessionObject.profileID;
                ViewBag.photo = userSessionObject.profilePhoto;
                ViewBag.username = userSessionObject.username;
                ViewBag.sellerID = sellerID;
            }
            catch (Exception)
            {

            }
            return View();
        }

        /// <summary>
        /// Server-side DataTables source for the notifications grid. Unlike the other two grids,
        /// the buyer id is passed to the service as its own argument, not inside the search model.
        /// </summary>
        public async Task<ActionResult> GetNotifications(IDataTablesRequest request, string searchText, string profileID)
        {
            DataTablesResponse response = DataTablesResponse.Create(request, "");
            try
            {
                NoticeSearchModel noticeSearch = new NoticeSearchModel();
                noticeSearch.PageNumber = (request.Start / request.Length) + 1;//<< calculating the current page
                noticeSearch.PageSize = request.Length;
                //<< Page Size configured in the server side DataTables control (defaults to 10). If 
                // you change the page size of the table to 20, for example, your API call will be 
                // made requesting 20 records.
                noticeSearch.SortColumn = "displayTitle";
                noticeSearch.SearchedFilterText = request.Search.Value;
                Client userSessionObject = (Client)Session["ClientInfo"];
                int ID = userSessionObject != null ? userSessionObject.profileID : 0;
                var sortDetails = request.Columns.Where(x => x.Sort != null)
                    .Select(y => new DataTableSorting()
                    {
                        Direction = y.Sort.Direction == SortDirection.Ascending ? SortingDirection.Ascending : SortingDirection.Descending,
                        Column = y.Field
                    }).SingleOrDefault();

                // Only a "displayTitle" sort changes the sort settings; other columns leave the
                // default.
                if (sortDetails != null)
                {
                    switch (sortDetails.Column)
                    {
                        case "displayTitle":
                            noticeSearch.SortColumn = " displayTitle";
                            noticeSearch.SortDirection = sortDetails.Direction;
                            break;
                    }
                }

                var notices = await ServiceLink.Notification.GetAllBuyerNotifications(noticeSearch, ID);
                // Total and filtered counts come from the first notice's TotalRecords, or 0 when
                // none are returned.
                response = DataTablesResponse.Create(request, notices.Count > 0 ? notices[0].TotalRecords : notices.Count,
                    notices.Count > 0 ? notices[0].TotalRecords : notices.Count, notices);
            }
            catch (Exception ex)
            {
                ExceptionLog.SaveLog(ex);
                return Json(JObject.FromObject(new { ERROR = ex.Message }).ToString(), JsonRequestBehavior.AllowGet);
            }
            return new DataTablesJsonResult(response, JsonRequestBehavior.AllowGet);
        }
        #endregion
        /// <summary>
        /// Returns the buyer's notices for the dashboard panel, using profile id 0 when there is no
        /// session, and an empty list if the call fails.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetBuyerDashboardNotice()
        {
            int buyerID = 0;
            List<Entity.Notification> result = new List<Entity.Notification>();
            try
            {
                Client userSessionObject = (Client)Session["ClientInfo"];
                if (userSessionObject != null)
                {
                    buyerID = userSessionObject.profileID;
                }

                result = await ServiceLink.Notification.GetBuyerTopNotice(buyerID);
            }
            catch (Exception)
            {

            }
            var jsonResult = Json(new { noticeResult = (result) });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }



        /// <summary>
        /// Reads the HTML registration template from App_Data and hands its full text, unchanged,
        /// to Email.AsyncSendEmail as the body of the message to the buyer's address. Any
        /// exception, such as a missing template file, is dropped.
        /// </summary>
        private bool SendBuyerRegistrationEmail(String phone, String name, String email)
        {
            Boolean result = false;
            string mailContent = "";
            string filePath = Server.MapPath("~/App_Data/EmailTemplates/registered-buyer.html");
            try
            {
                StreamReader streamReader = new StreamReader(filePath);
                mailContent = streamReader.ReadToEnd();
                // The reader is closed right after ReadToEnd so the template file is not left open
                // while the mail call runs.
                streamReader.Close();

                bool email_status = Email.AsyncSendEmail(email, "order@shop.example", "Allano Buyer Registration : Completed ", mailContent, true, null);
            }
            catch (Exception)
            {
            }
            return result;
        }
    }
}
