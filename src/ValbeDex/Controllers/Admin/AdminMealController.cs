/*
 * An admin MVC controller for meals: it renders the list and edit pages, answers DataTables paging
 * requests, and forwards add, edit, delete and flag changes to ServiceLink.Meal. Reference lists
 * (sellers, categories, sub-categories, meal types) are cached in Session under fixed keys, and
 * several actions share them. The signed-in User is also read from Session: Index and the Create
 * page redirect home without it, while the JSON actions just skip setting modifiedBy. Photo
 * uploads are saved under ~/uploads/Product/<folder>, and the folder name comes from the seller's
 * FolderID.
 */
using Entity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using Utilities;
using ServiceLink;
using Newtonsoft.Json.Linq;
using DataTables.AspNet.Core;
using DataTables.AspNet.Mvc5;
using Meal = Entity.Meal;


namespace ValbeDex.Controllers.Admin
{
    public class AdminMealController : Controller
    {
        /// <summary>
        /// Renders the meal list page. It requires a signed-in user in Session and fills the seller
        /// and category dropdown data from the Session cache, calling Lookup only when the cache
        /// key is empty.
        /// </summary>
        public async Task<ActionResult> Index()
        {
            List<Seller> objListSeller = new List<Seller>();
            List<Category> objListCategory = new List<Category>();
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            User userInfo = new User();
            if (Session["UserInfo"] != null)
            {
                userInfo = (User)Session["UserInfo"];
            }
            else
            {
                return RedirectToAction("Index", "Home");
            }

            // After the first visit in a session the seller list is reused as it was, so sellers
            // added later do not appear here. GetSellerFolder and GetSellerName reload the list
            // only when a requested profile is missing from it.
            if (Session["ListSellerInfo"] == null)
            {
                objListSeller = await Lookup.GetAllSellers();
                Session["ListSellerInfo"] = objListSeller;
            }
            else
            {
                objListSeller = (List<Seller>)Session["ListSellerInfo"]; 
            }

            if (Session["ListCategoryInfo"] == null)
            {
                objListCategory = await Lookup.GetAllCategories();
                Session["ListCategoryInfo"] = objListCategory;
            }
            else
            {
                objListCategory = (List<Category>)Session["ListCategoryInfo"];
            }
            // Sellers are projected to Text/DisplayText/Value objects with Value set to profileID,
            // then serialized to a JSON string for the view. Categories are passed as the raw
            // list.
            ViewBag.ListSeller = serializer.Serialize(new SelectList(objListSeller, "profileID", "displayTitle").Select(r => new { Text = r.Text, DisplayText = r.Text, Value = r.Value }));
            ViewBag.ListCategories = objListCategory;
            ViewBag.name = userInfo.username;
            ViewBag.photo = userInfo.profilePhoto;
            ViewBag.userInfo = userInfo;
            return View();
        }

        /// <summary>
        /// Server-side data source for the DataTables grid. It maps the paging, search, filter and
        /// sort state into a MealSearchModel and wraps the service rows in a DataTablesResponse.
        /// The total count is read from the first returned row.
        /// </summary>
        public async Task<ActionResult> GetAllMealItems(IDataTablesRequest request, string searchText,string categoryId, string isSpecial,string seller)
        {
            DataTablesResponse response = DataTablesResponse.Create(request, "");
            int Special = 0;
            int feature = 0;
            // isSpecial is a comma-separated list of flag codes: "1" sets the speciality filter
            // and "2" sets the featured filter. For example, "1,2" gives sp[0]="1" (Special=1) and
            // then sp[1]="2" (feature=1), so both filters are on.
            string[] sp = isSpecial.Split(',');

            if (sp.Count()>0)
            {
                if (sp[0] == "1")
                {
                    Special = 1;
                }
                if(sp[0] == "2")
                {
                    feature = 1;
                }
            }

            if (isSpecial.Count()>1)
            {
                if (sp[1] == "1")
                {
                    Special = 1;
                }
                if (sp[1] == "2")
                {
                    feature = 1;
                }
            }

            // Any failure inside this block, including a parse error on categoryId or seller, is
            // logged and returned as a JSON string holding an ERROR property instead of a
            // DataTables payload.
            try
            {
                MealSearchModel MealSearch = new MealSearchModel();
                // Converts the DataTables row offset to a 1-based page number. Start=20 with
                // Length=10 gives 20/10+1 = 3. A Length of 0 throws DivideByZeroException, which
                // the catch below turns into the error response.
                MealSearch.PageNumber = request.Start / request.Length+ 1;
                MealSearch.PageSize = request.Length;
                MealSearch.SortColumn = "Title";
                // An empty categoryId or seller means "no filter" and is sent as 0. Any other
                // value must parse as an int.
                MealSearch.CategoryID = string.IsNullOrEmpty(categoryId) ? 0 : int.Parse(categoryId);
                MealSearch.sellerID = string.IsNullOrEmpty(seller) ? 0 : int.Parse(seller);
                MealSearch.IsFeatured = feature;
                MealSearch.IsSpeciality = Special;
                MealSearch.title = seller;
                MealSearch.SearchedFilterText = request.Search.Value;
                // SingleOrDefault allows at most one sorted column. If the grid sends a
                // multi-column sort, it throws and the catch returns the error object. With no
                // sorted column, the default "Title" sort stays.
                var sortDetails = request.Columns
                              .Where(x => x.Sort != null)
                              .Select(y => new DataTableSorting()
                              {
                                  Direction = y.Sort.Direction == SortDirection.Ascending ? SortingDirection.Ascending : SortingDirection.Descending,
                                  Column = y.Field
                              })
                              .SingleOrDefault();
                if (sortDetails != null)
                {
                    // Only the name, description and isActive grid fields map to a service sort
                    // column; these values start with a space. Any other field keeps the default
                    // "Title" and leaves SortDirection unset.
                    switch (sortDetails.Column)
                    {
                        case "name":
                            MealSearch.SortColumn = " Title";
                            MealSearch.SortDirection = sortDetails.Direction;
                            break;
                        case "description":
                            MealSearch.SortColumn = " description";
                            MealSearch.SortDirection = sortDetails.Direction;
                            break;
                        case "isActive":
                            MealSearch.SortColumn = " isActive";
                            MealSearch.SortDirection = sortDetails.Direction;
                            break;
                    }
                }
                var MealList = await ServiceLink.Meal.GetAllMeals(MealSearch);
                // Both the total and filtered counts come from TotalRecords on the first row,
                // which presumes the service repeats the overall count on every row of the page.
                // An empty page reports 0.
                response = DataTablesResponse.Create(request, MealList.Count() > 0 ? MealList[0].TotalRecords : MealList.Count(), MealList.Count() > 0 ? MealList[0].TotalRecords : MealList.Count(), MealList);
            }
            catch (Exception ex)
            {
                Utilities.ExceptionHandler.ExceptionLog.SaveLog(ex);
                return Json(JObject.FromObject(new { ERROR = ex.Message }).ToString(), JsonRequestBehavior.AllowGet);
            }
            return new DataTablesJsonResult(response, JsonRequestBehavior.AllowGet);
        }  

        /// <summary>
        /// Returns one meal by ID as { data: meal }. The ID is parsed before the try block, so a
        /// non-numeric id throws rather than producing the ERROR object.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetMeal(string id)
        {
            int MealID = int.Parse(id);
            var obj = new Meal();
            try
            {
                obj = await ServiceLink.Meal.GetMealByID(MealID);
            }
            catch (Exception ex)
            {
                Utilities.ExceptionHandler.ExceptionLog.SaveLog(ex);
                return Json(JObject.FromObject(new { ERROR = ex.Message }).ToString());
            }
            var jsonResult = Json(new
            {
                data = obj
            });
            // Raising MaxJsonLength lifts JsonResult's default serialization size limit so a large
            // meal record can be returned.
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;

        }

        /// <summary>
        /// Saves a meal posted from the edit form. Before sending it to AddEditMeal, it reconciles
        /// the posted gallery items and the comma-separated mealTypeID selection against the meal's
        /// existing galleryItemList and MealTypesList, so those lists end up carrying changes.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> AddNewMeal(Meal obj, List<Gallery> gallery)
        {
            if (Session["UserInfo"] != null)
            {
                var userInfo = (User)Session["UserInfo"];
                obj.modifiedBy = userInfo.profileID;
            }

            // For each posted gallery item: if the existing list is null or empty, it is replaced
            // by a new list holding the item unless the item is deleted. Otherwise a match on both
            // filename and galleryID decides whether the item is added, flagged deleted, or
            // dropped.
            if (gallery != null)
            {
                foreach (Gallery item in gallery)
                {
                    if (obj.galleryItemList != null)
                    {
                        if(obj.galleryItemList.Count>0)
                        {

                            // A posted item with no matching filename and galleryID pair is new,
                            // and it is added only when it is not flagged deleted.
                            bool ItemExists = obj.galleryItemList.Any(x => x.filename == item.filename && x.galleryID == item.galleryID);
                            if (!ItemExists)
                            {
                                if (item.isDeleted == false)
                                {
                                    obj.galleryItemList.Add(item);
                                }
                               
                            }
                            else
                            {
                                // When an entry with the same galleryID differs in isDeleted, the
                                // item's state changed, so every entry with that galleryID is
                                // marked deleted.
                                bool ItemModified = obj.galleryItemList.Any(x => x.isDeleted != item.isDeleted && x.galleryID == item.galleryID);
                                if (ItemModified)
                                {
                                    foreach(Gallery g in obj.galleryItemList.Where (u=>u.galleryID == item.galleryID)){
                                        g.isDeleted = true;
                                    }
                                }
                                else
                                {
                                    // An unchanged item is removed from the list. SingleOrDefault
                                    // throws if the list holds two entries with the same
                                    // galleryID.
                                    var itemToRemove = obj.galleryItemList.SingleOrDefault(r => r.galleryID == item.galleryID);
                                    if (itemToRemove != null) obj.galleryItemList.Remove(itemToRemove);
                                }
                            }
                        }
                        else
                        {
                            obj.galleryItemList = new List<Gallery>();
                            if(item.isDeleted == false)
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
                // With no posted gallery, galleryItemList is cleared to null before saving.
                obj.galleryItemList = null;
            }

            if (!String.IsNullOrEmpty(obj.mealTypeID))
            {
                // mealTypeID holds selected type IDs as text, for example "3,5". Each part must
                // convert to an int.
                int[] mealType = obj.mealTypeID.Split(',').Select(n => Convert.ToInt32(n)).ToArray();

                if (obj.MealTypesList != null)
                {
                    // Existing types absent from the selection are flagged deleted. With existing
                    // {3,4} and selection "3,5", type 4 is flagged here.
                    foreach (MealItemTypes mealTypes in obj.MealTypesList)
                    {
                        bool ItemExists = mealType.Any(x => x == mealTypes.typeID);

                        if (!ItemExists) 
                            mealTypes.isDeleted = true;
                    }
                }
                // Continuing the example: 3 is already in the list and is removed as unchanged,
                // and 5 is added as a new active type for this mealID. The list sent is {4
                // deleted, 5 new}.
                foreach(int type in mealType)
                {
                    if(obj.MealTypesList !=null)
                    {
                        bool ItemExists = obj.MealTypesList.Any(x => x.typeID == type);
                        if (!ItemExists)
                        {
                            MealItemTypes newType = new MealItemTypes();
                            newType.typeID = type;
                            newType.mealID = obj.mealID;
                            newType.isDeleted =false;
                            newType.isActive = true;
                            obj.MealTypesList.Add(newType);
                        }
                        else
                        {

                            var itemToRemove = obj.MealTypesList.SingleOrDefault(r => r.typeID == type);
                            if (itemToRemove != null) obj.MealTypesList.Remove(itemToRemove);
                        }
                    } else
                    {
                        // Runs only on the first selected type when no list exists. After that the
                        // list is non-null and later types take the branch above.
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
                // An empty selection flags every existing meal type as deleted.
                if (obj.MealTypesList != null)
                {
                    foreach (MealItemTypes mealTypes in obj.MealTypesList)
                    {
                        mealTypes.isDeleted = true;

                    }
                }
            }

            // If AddEditMeal throws, the response carries an empty string as data, so the client
            // cannot tell a failure from an empty result.
            string result = string.Empty;
            try
            {
                result = await ServiceLink.Meal.AddEditMeal(obj);
            }
            catch (Exception ex)
            {

            }
            var jsonResult = Json(new
            {
                data = result
            });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;

        }

        /// <summary>
        /// Deletes by ID: it sends a Meal holding only mealID and, when signed in, modifiedBy. It
        /// returns the service's string result, or an empty string if the call throws.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> DeleteMeal(string id)
        {
            string result = string.Empty;

            int MealID = int.Parse(id);
            Meal obj = new Meal();

            if (Session["UserInfo"] != null)
            {
                var userInfo = (User)Session["UserInfo"];
                obj.modifiedBy = userInfo.profileID;
            }
            obj.mealID = MealID;
            try
            {
                result = await ServiceLink.Meal.DeleteMeal(obj);
            }
            catch (Exception ex)
            {

            }
            var jsonResult = Json(new
            {
                data = result
            });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;

        }

        /// <summary>
        /// Sets the active flag on one meal, using the same minimal-Meal pattern as DeleteMeal.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> MarkActiveMeal(string id,bool isActive)
        {
            string result = string.Empty;

            int MealID = int.Parse(id);
            Meal obj = new Meal();

            if (Session["UserInfo"] != null)
            {
                var userInfo = (User)Session["UserInfo"];
                obj.modifiedBy = userInfo.profileID;
            }
            obj.mealID = MealID;
            obj.isActive  = isActive;
            try
            {
                result = await ServiceLink.Meal.MarkMealActive(obj);
            }
            catch (Exception ex)
            {

            }
            var jsonResult = Json(new
            {
                data = result
            });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;

        }

        /// <summary>
        /// Sets the featured flag. The isActive argument supplies the value for isFeature.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> MarkFeatureMeal(string id, bool isActive)
        {
            string result = string.Empty;

            int MealID = int.Parse(id);
            Meal obj = new Meal();

            if (Session["UserInfo"] != null)
            {
                var userInfo = (User)Session["UserInfo"];
                obj.modifiedBy = userInfo.profileID;
            }
            obj.mealID = MealID;
            obj.isFeature = isActive;
            try
            {
                result = await ServiceLink.Meal.MarkMealFeatured(obj);
            }
            catch (Exception ex)
            {

            }
            var jsonResult = Json(new
            {
                data = result
            });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;

        }

        /// <summary>
        /// Sets the speciality flag. The isActive argument supplies the value for isSpeciality.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> MarkSpecialityMeal(string id, bool isActive)
        {
            string result = string.Empty;

            int MealID = int.Parse(id);
            Meal obj = new Meal();

            if (Session["UserInfo"] != null)
            {
                var userInfo = (User)Session["UserInfo"];
                obj.modifiedBy = userInfo.profileID;
            }
            obj.mealID = MealID;
            obj.isSpeciality = isActive;
            try
            {
                result = await ServiceLink.Meal.MarkMealSpeciality(obj);
            }
            catch (Exception ex)
            {

            }
            var jsonResult = Json(new
            {
                data = result
            });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;

        }

        /// <summary>
        /// Renders the create/edit page. id is the meal to edit (0 or null means new), and TypeId
        /// is a seller profileID whose display name and upload folder are put in ViewData. The view
        /// gets an empty Meal model, so the meal itself is loaded client side by mealID.
        /// </summary>
        public async Task<ActionResult> Create(int? id,int? TypeId)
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

            
            int MealID = 0;
            int sellerID = 0;
            Profile obj = new Profile();
            Meal objMeal = new Meal();
            List<Category> objCategory = new List<Category>();
            List<SubCategory> objSubCategory = new List<SubCategory>();
            List<MealType> objMealType = new List<MealType>();
            var FolderID = string.Empty;
            // The seller lookups happen outside the try block. An empty result from GetSellerName
            // or GetSellerFolder leaves displayName or FolderID null or empty.
            if (TypeId != 0 && TypeId.HasValue)
            {
                ViewData["displayName"] = await GetSellerName(TypeId);
                sellerID = Convert.ToInt32(TypeId);
                FolderID = await GetSellerFolder(TypeId);
            }
            // If a lookup here throws, the view is still returned with only the ViewBag and
            // ViewData entries set before the failure.
            try
            {
                if (Session["ListCategoryInfo"] == null)
                {
                    objCategory = await Lookup.GetAllCategories();
                    Session["ListCategoryInfo"] = objCategory;
                }
                else
                {
                    objCategory = (List<Category>)Session["ListCategoryInfo"];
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

                if (Session["ListSubCategoryInfo"] == null)
                {
                    objSubCategory = await Lookup.GetAllSubCategories();
                    Session["ListSubCategoryInfo"] = objSubCategory;
                }
                else
                {
                    objSubCategory = (List<SubCategory>)Session["ListSubCategoryInfo"];
                }

                
                if (id != 0 && id.HasValue)
                {
                    MealID = Convert.ToInt32(id);
                }
                ViewBag.ListSubCategories = objSubCategory;
                ViewBag.ListCategories = objCategory;
                ViewBag.ListMealType = objMealType;
                ViewData["mealID"] = MealID;
                ViewData["FolderID"] = FolderID;
                ViewData["sellerID"] = sellerID;
                ViewBag.name = userInfo.username;
                ViewBag.photo = userInfo.profilePhoto;
                ViewBag.userInfo = userInfo;
            }
            catch (Exception ex)
            {

            }

            return View(objMeal);
        }


        /// <summary>
        /// Form post for a meal. ValidateInput(false) lets fields containing markup past ASP.NET
        /// request validation. The meal is forced active, and its FolderID is resolved from its
        /// seller before saving.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public async Task<ActionResult> Create(Meal obj)
        {
            string result = string.Empty;
            string adminName = string.Empty;
            string mealImage = string.Empty;
            obj.isActive = true;
            obj.FolderID = await GetSellerFolder(obj.profileID);
            if (Session["UserInfo"] != null)
            {
                var userInfo = (User)Session["UserInfo"];
                obj.modifiedBy = userInfo.profileID;
                adminName = userInfo.firstName + " " + userInfo.lastName;
            }
            try
            {
                 result = await ServiceLink.Meal.AddEditMeal(obj);
                // Only a service result of "1" counts as success and redirects to the list. Every
                // other result, and any exception, ends in a 400 response.
                if (result == "1") return RedirectToAction("Index");
            }
            catch (Exception ex)
            {
                Utilities.ExceptionHandler.ExceptionLog.SaveLog(ex);
            }

            return new HttpStatusCodeResult(System.Net.HttpStatusCode.BadRequest, "The meal was not saved");
        }

        /// <summary>
        /// Saves one uploaded image for a meal and returns the stored file name, or an empty string
        /// when there is no file, it is empty, or its extension is not allowed.
        /// </summary>
        public string SaveMealPhoto(HttpPostedFileBase fileData, string FolderID)
        {
            string fileName = string.Empty;
            // Prefixing "/" and resolving the full path collapses segments such as "..", and
            // GetFileName keeps only the last segment. For example, "a/../b" becomes "b" and "x/y"
            // becomes "y", so files land in one folder directly under ~/uploads/Product.
            FolderID = Path.GetFileName(Path.GetFullPath("/" + FolderID));
            if (fileData != null)
            {
                if (fileData.ContentLength > 0)
                {
                    // The extension check is case-insensitive because of ToLower, and only .jpg,
                    // .gif, .png and .bmp pass.
                    string fileExtension = Path.GetExtension(fileData.FileName).ToLower();
                    String[] strExtensions = { ".jpg", ".gif", ".png", ".bmp" };
                    Boolean fileok = false;
                    foreach (String extension in strExtensions)
                    {
                        if (fileExtension == extension)
                            fileok = true;
                    }
                    if (fileok)
                    {
                        string timestamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");

                        // The stored name is a 17-digit yyyyMMddHHmmssfff timestamp followed by
                        // the original name without its client directory, with spaces removed. For
                        // example, "my pic.png" becomes the timestamp followed by "mypic.png". Two
                        // uploads of the same name within one millisecond would share a name.
                        fileName = timestamp + System.IO.Path.GetFileName(fileData.FileName);
                        fileName = fileName.Replace(" ", string.Empty);
                        var path = Path.Combine(Server.MapPath("~/uploads/Product/" + FolderID + "/"), fileName);
                        // Creating the thumb-60 and thumb-200 subfolders also creates the seller
                        // folder itself, which SaveAs needs to exist.
                        if (!System.IO.Directory.Exists(Server.MapPath("~/uploads/Product/" + FolderID + "/thumb-60/")))
                        {
                            System.IO.Directory.CreateDirectory(Server.MapPath("~/uploads/Product/" + FolderID + "/thumb-60/"));
                        }
                        if (!System.IO.Directory.Exists(Server.MapPath("~/uploads/Product/" + FolderID + "/thumb-200/")))
                        {
                            System.IO.Directory.CreateDirectory(Server.MapPath("~/uploads/Product/" + FolderID + "/thumb-200/"));
                        }
                        fileData.SaveAs(path);
                        // Each thumbnail call gets the saved original path, a destination in one
                        // of the thumb folders under the same file name, and a size argument. The
                        // original must be saved first, since both calls read it.
                        Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/Product/" + FolderID + "/") + fileName, Server.MapPath("~/Uploads/Product/" + FolderID + "/thumb-60/") + fileName, 80);
                        Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/Product/" + FolderID + "/") + fileName, Server.MapPath("~/Uploads/Product/" + FolderID + "/thumb-200/") + fileName, 200);
                    }
                    return fileName;
                }
                return fileName;
            }
            return fileName;
        }

        /// <summary>
        /// Returns the upload folder name for a seller profile, or null if no seller matches. The
        /// cached Session list is reloaded from Lookup whenever it is empty or lacks this
        /// profileID, so a null profileID triggers a reload on every call.
        /// </summary>
        public async Task<string> GetSellerFolder(int? profileID)
        {
            string FolderID = string.Empty;
            List<Seller> objListSeller = new List<Seller>();
            Seller obj = new Seller();
            if (Session["ListSellerInfo"] == null || !((List<Seller>)Session["ListSellerInfo"]).Exists(x => x.profileID == profileID))
            {
                objListSeller = await Lookup.GetAllSellers();
                Session["ListSellerInfo"] = objListSeller;
            }
            else
            {
                objListSeller = (List<Seller>)Session["ListSellerInfo"];
            }

            obj = objListSeller.Find(x => x.profileID == profileID);
            FolderID = obj?.FolderID;
            return FolderID;
        }

        /// <summary>
        /// Returns a seller's displayTitle, using the same cache refresh rule as GetSellerFolder.
        /// It returns null when the profile is not found.
        /// </summary>
        public async Task<string> GetSellerName(int? profileID)
        {
            string diplayName = string.Empty;
            List<Seller> objListSeller = new List<Seller>();
            Seller obj = new Seller();
            if (Session["ListSellerInfo"] == null || !((List<Seller>)Session["ListSellerInfo"]).Exists(x => x.profileID == profileID))
            {
                objListSeller = await Lookup.GetAllSellers();
                Session["ListSellerInfo"] = objListSeller;
            }
            else
            {
                objListSeller = (List<Seller>)Session["ListSellerInfo"];
            }

            obj = objListSeller.Find(x => x.profileID == profileID);
            diplayName = obj?.displayTitle;
            return diplayName;
        }

        
        /// <summary>
        /// Gallery upload endpoint. It handles only the first file in the request, with the same
        /// folder normalization, extension check, naming and thumbnail steps as SaveMealPhoto. It
        /// returns the stored name as JSON, or an empty string when nothing was saved.
        /// </summary>
        public ActionResult UploadGallery(string FolderID)
        {
            string fileName = string.Empty;
            FolderID = Path.GetFileName(Path.GetFullPath("/" + FolderID));
            if (Request.Files.Count > 0)
            {
                
                    HttpFileCollectionBase files = Request.Files;
                    // Any further files in the request are ignored.
                    HttpPostedFileBase fileData = files[0]; //Uploaded file
                    
                    if (fileData != null)
                    {
                        if (fileData.ContentLength > 0)
                        {
                            string fileExtension = Path.GetExtension(fileData.FileName).ToLower();
                            String[] strExtensions = { ".jpg", ".gif", ".png", ".bmp" };
                            Boolean fileok = false;
                            foreach (String extension in strExtensions)
                            {
                                if (fileExtension == extension)
                                    fileok = true;
                            }
                            if (fileok)
                            {
                                string timestamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");

                                fileName = timestamp + System.IO.Path.GetFileName(fileData.FileName);
                                fileName = fileName.Replace(" ", string.Empty);
                                var path = Path.Combine(Server.MapPath("~/uploads/Product/" + FolderID + "/"), fileName);
                                if (!System.IO.Directory.Exists(Server.MapPath("~/uploads/Product/" + FolderID + "/thumb-60/")))
                                {
                                    System.IO.Directory.CreateDirectory(Server.MapPath("~/uploads/Product/" + FolderID + "/thumb-60/"));
                                }
                                if (!System.IO.Directory.Exists(Server.MapPath("~/uploads/Product/" + FolderID + "/thumb-200/")))
                                {
                                    System.IO.Directory.CreateDirectory(Server.MapPath("~/uploads/Product/" + FolderID + "/thumb-200/"));
                                }
                                fileData.SaveAs(path);
                                Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/Product/" + FolderID + "/") + fileName, Server.MapPath("~/Uploads/Product/" + FolderID + "/thumb-60/") + fileName, 80);
                                Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/Product/" + FolderID + "/") + fileName, Server.MapPath("~/Uploads/Product/" + FolderID + "/thumb-200/") + fileName, 200);
                            }
                            return Json(fileName);
                        }
                        return Json(fileName);
                    }
                    return Json(fileName);
               
            }
            // Json is called without AllowGet, so MVC rejects this response for GET requests and
            // the endpoint serves POST uploads only.
            return Json(fileName);
        }
    }

}
