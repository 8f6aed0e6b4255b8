/*
 * Serves the food discovery, cart and package pages of the home controller. DiscoverFoods fills
 * ViewBag with the signed-in client's details, the session's cached categories and preferences,
 * the country list and the highest meal or deal price. DiscoverFoodsResults and PackageResult
 * return paged listings from the facades for the filters a page sends. AddCartItems keeps picked
 * items in session, either as a list of package starts or as comma-joined id strings for deals and
 * meals. Most actions turn any exception into a 400 status that carries the exception message.
 */
using ServiceLink.Facade;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ValbeDex.Helpers.Filters;
using ValbeDex.Models;
using ValbeDex.Models.SOAP;
using ValbeDex.Resources;
using ValbeDex.ViewModel;

namespace ValbeDex.Controllers
{
    public partial class HomeController : BaseController
    {

        /// <summary>
        /// Gathers the page's view data from session, lookup services and facades. The search term
        /// reaches the view through ViewData only when it is non-empty.
        /// </summary>
        public async System.Threading.Tasks.Task<ActionResult> DiscoverFoods(string term = "")
        {
            try
            {
                List<Entity.Category> objListCategory = new List<Entity.Category>();
                // These defaults stay in place when no client is in session, so an anonymous
                // visitor gets profile ID 0, an empty photo and name, and isSeller false.
                int profileID = 0;
                string photo = string.Empty;
                string username = string.Empty;
                bool? isSeller = false;
                int countryID = 0;
                string currency = string.Empty;
                string unit = string.Empty;
                bool isHalal = false;
                List<Entity.Country> objCountry = await ServiceLink.Lookup.GetCountries();

                // A null "ClientInfo" means no signed-in client. A stored value of another type
                // makes the cast throw, which ends in a 400.
                Entity.Client UserSessionObject = (Entity.Client)Session["ClientInfo"];
                if (UserSessionObject != null)
                {
                    profileID = UserSessionObject.profileID;
                    photo = UserSessionObject.profilePhoto;
                    username = UserSessionObject.username;
                    isSeller = UserSessionObject.isSeller;
                }


                // lookup 
                if (Session["ListCategoryInfo"] == null)
                {
                    // Categories are fetched once per session and cached under "ListCategoryInfo".
                    // Later requests reuse that list without calling the service again.
                    objListCategory = await ServiceLink.Lookup.GetAllCategories();
                    Session["ListCategoryInfo"] = objListCategory;
                }
                else
                    objListCategory = (List<Entity.Category>)Session["ListCategoryInfo"];

                // Each preference key is optional, and a missing one leaves its default of 0, an
                // empty string or false. The casts need the stored value to be exactly int, string
                // or bool.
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
                ViewBag.ListCategories = objListCategory;
                ViewBag.profileID = profileID;
                ViewBag.photo = photo;
                ViewBag.username = username;
                ViewBag.isSeller = isSeller;
                // These values come from appSettings, and a missing key yields null in ViewBag.
                ViewBag.fbAppID = System.Configuration.ConfigurationManager.AppSettings["FacebookAppID"];
                ViewBag.fbAppKey = System.Configuration.ConfigurationManager.AppSettings["FacebookAppSecret"];
                ViewBag.gglAppID = System.Configuration.ConfigurationManager.AppSettings["ClientID"];
                ViewBag.gglAppKey = System.Configuration.ConfigurationManager.AppSettings["ClientSecret"];
                ViewBag.ListCountries = objCountry;

                ViewBag.Categories = new LookupFacade().ListCategories(Models.Utilities.getConnectionString());
                // MaxPrice is the larger of the highest meal price and the highest deal price. For
                // example, meals topping out at 25 and deals at 40 give 40. On a tie the meal
                // value stays.
                Double MealMaxPrice = new MealFacade().GetMealMaxPrice(Models.Utilities.getConnectionString());
                Double DealMaxPrice = new DealFacade().GetDealMaxPrice(Models.Utilities.getConnectionString());
                ViewBag.MaxPrice = MealMaxPrice;

                if (DealMaxPrice > MealMaxPrice)
                {
                    ViewBag.MaxPrice = DealMaxPrice;
                }

                if (!string.IsNullOrEmpty(term))
                {
                    ViewData["QueryTerm"] = term;
                }


                return View();
            }
            catch (Exception ex)
            {
                // Any failure, whether a bad cast or a service or facade error, returns 400 with
                // the exception message as the status description.
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }

        /// <summary>
        /// Returns one page of foods and one page of deals for the same filters. Both lists share
        /// pageIndex and PageSize.
        /// </summary>
        public ActionResult DiscoverFoodsResults(string term = "", int pageIndex = 1, int PageSize = 9, string DeliveryTime = "", string StartPrice = "", string EndPrice = "", int CategoryID = 0)
        {
            try
            {
                DiscoveredFoodViewModel vm = new DiscoveredFoodViewModel();
                // The country is fixed at 2 here, and the same 2 is passed to every facade call
                // whatever countryID the session holds.
                vm.CountryID = 2;

                // A DeliveryTime of "0" is treated the same as no delivery filter.
                if (DeliveryTime == "0")
                    DeliveryTime = "";

                int totalItems = 1;

                // Only a term or a delivery time sets CustomSearch. Price and category filters
                // alone leave it false.
                if (!string.IsNullOrEmpty(term) || !string.IsNullOrEmpty(DeliveryTime))
                {
                    vm.CustomSearch = true;
                }

                vm.PopularFoods = new MealFacade().GetPopularFoods(2, term, Models.Utilities.getConnectionString());
                vm.AllFoods = new MealFacade().GetAllFoods(2, term, pageIndex, PageSize, DeliveryTime, StartPrice, EndPrice, CategoryID, Models.Utilities.getConnectionString());
                vm.FoodsCount = new MealFacade().GetAllFoodsCount(2, term, DeliveryTime, StartPrice, EndPrice, CategoryID, Models.Utilities.getConnectionString());
                vm.Deals = new DealFacade().GetAllDeals(2, term, pageIndex, PageSize, DeliveryTime, StartPrice, EndPrice, CategoryID, Models.Utilities.getConnectionString());
                vm.DealsCount = new DealFacade().GetAllDealsCount(2, term, DeliveryTime, StartPrice, EndPrice, CategoryID, Models.Utilities.getConnectionString());

                // The pager is sized by the longer of the two lists because both are paged with
                // the same index. With 20 foods and 35 deals, the pager is built from 35.
                totalItems = vm.FoodsCount;

                if (vm.DealsCount > vm.FoodsCount)
                    totalItems = vm.DealsCount;

                vm.Pager = new Models.Pager(totalItems, pageIndex, PageSize);

                return View(vm);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }

        /// <summary>
        /// mealID is the id of whichever item kind the flags select, and isPackage takes precedence
        /// over isDeal when both are true.
        /// </summary>
        public ActionResult AddCartItems(string mealID, bool isDeal, bool isPackage, DateTime? PackageStartDate)
        {
            try
            {
                if (isPackage)
                {
                    PackageStartViewModel vm = new PackageStartViewModel();
                    // A non-numeric id makes Convert.ToInt32 throw, and a missing PackageStartDate
                    // makes .Value throw. Either way the caller gets a 400.
                    vm.PackageID = Convert.ToInt32(mealID);
                    vm.StartDate = PackageStartDate.Value;
                    List<PackageStartViewModel> CartPackage = new List<PackageStartViewModel>();

                    // The stored list is extended and stored again without any duplicate check, so
                    // adding the same package twice gives two entries.
                    if (Session["CartPackages"] != null)
                    {
                        CartPackage = (List<PackageStartViewModel>)Session["CartPackages"];
                        CartPackage.Add(vm);
                        Session["CartPackages"] = CartPackage;
                    }
                    else
                    {
                        CartPackage.Add(vm);
                        Session["CartPackages"] = CartPackage;
                    }
                }

                else if (isDeal)
                {
                    if (Session["CartdealID"] != null)
                    {
                        // Deal ids build up as a comma-separated string: a stored "4" plus 7
                        // becomes "4,7". An empty stored string is replaced, which avoids a
                        // leading comma. Repeated ids are kept.
                        string existingID = (string)Session["CartdealID"];
                        if (existingID.Length > 0)
                        {
                            existingID = existingID + "," + mealID;
                            Session["CartdealID"] = existingID;
                        }
                        else
                            Session["CartdealID"] = mealID;
                    }
                    else
                    {
                        Session["CartdealID"] = mealID;
                    }
                }
                else
                {
                    if (Session["CartmealID"] != null)
                    {
                        // Meal ids follow the same comma-joined scheme under "CartmealID".
                        string existingID = (string)Session["CartmealID"];
                        if (existingID.Length > 0)
                        {
                            existingID = existingID + "," + mealID;
                            Session["CartmealID"] = existingID;
                        }
                        else
                            Session["CartmealID"] = mealID;
                    }
                    else
                    {
                        Session["CartmealID"] = mealID;
                    }
                }


                // Success returns a bare 200 with no body.
                return new HttpStatusCodeResult(200);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }


        public ActionResult ForgotPassword()
        {
            return View();
        }

        public ActionResult RecoverPassword(string id)
        {
            // The id from the link is decrypted, then kept in session under "RecoverUserID" and
            // also handed to the view. This action has no try/catch, so an exception from
            // decryption propagates instead of becoming a 400.
            id = Utilities.Encryption.passwordDecrypt(id);
            Session["RecoverUserID"] = id;
            ViewBag.UserID = id;
            return View();
        }

        public async System.Threading.Tasks.Task<ActionResult> Packages(int PackageType)
        {
            try
            {

                // Only hands PackageType to the view through ViewData.
                ViewData["PackageType"]=PackageType;

                return View();
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }

        public ActionResult PackageResult(string term = "", string StartPrice = "", string EndPrice = "", int PackageType = 1, int pageIndex = 1,
            int PageSize = 9)
        {
            try
            {
                // Anonymous visitors use profile ID 0. The profile goes only to the list query,
                // not to the count query.
                Entity.Client UserSessionObject = (Entity.Client)Session["ClientInfo"];
                int ProfileID = 0;

                if (UserSessionObject != null)
                {
                    ProfileID = UserSessionObject.profileID;
                }

                    PackagesViewModel vm = new PackagesViewModel();

                vm.Packages = new PackageFacade().PackageList(term, StartPrice, EndPrice, PackageType, pageIndex, PageSize, Models.Utilities.getConnectionString(),ProfileID);
                vm.PackagesCount = new PackageFacade().PackageListCount(term, StartPrice, EndPrice, PackageType, Models.Utilities.getConnectionString());
                // The pager uses the unpaged total from PackageListCount, while the list itself
                // holds only the requested page.
                vm.Pager = new Models.Pager(vm.PackagesCount, pageIndex, PageSize);

                // The view name is given explicitly as "PackageResults", which differs from the
                // action name.
                return View("PackageResults", vm);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }

        public async System.Threading.Tasks.Task<ActionResult> OverlaySelection()
        {
            // Loads the country list for the overlay. Unlike most actions here, a lookup failure
            // is not caught.
            List<Entity.Country> objCountry = await ServiceLink.Lookup.GetCountries();

            ViewBag.ListCountries = objCountry;

            return View();
        }


    }
}
