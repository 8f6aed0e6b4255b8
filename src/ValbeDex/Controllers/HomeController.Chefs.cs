/*
 * Serves the chef discovery pages: a search page shell, a paged list of sellers, and a single
 * chef's detail page. DiscoverChefs fills ViewBag from session values, app settings and lookup
 * calls, and keeps the category list in session after the first fetch. DiscoverChefsResults makes
 * three SellerFacade queries: popular sellers, one page of sellers, and a total count. It passes
 * the count, page index and page size to a Pager. ChefDetail loads one seller by ID into a menu
 * view model. Every action turns any exception into a 400 response that carries the exception
 * message.
 */
using Entity;
using ServiceLink.Facade;
using ServiceLink.ObjectsParams;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Mail;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using ValbeDex.Helpers.Filters;
using ValbeDex.Models;
using ValbeDex.ViewModel;

namespace ValbeDex.Controllers
{
    public partial class HomeController : BaseController
    {

        public async Task<ActionResult> DiscoverChefs()
        {
            try
            {
                List<Category> objListCategory = new List<Category>();
                int profileID = 0;
                string photo = string.Empty;
                string username = string.Empty;
                bool? isSeller = false;
                int countryID = 0;
                string currency = string.Empty;
                string unit = string.Empty;
                bool isHalal = false;

                List<Country> objCountry = await ServiceLink.Lookup.GetCountries();

                // Without "ClientInfo" in session, profileID stays 0, photo and username stay
                // empty and isSeller stays false, so anonymous visitors still get the page.
                Entity.Client userSessionObject = (Entity.Client)Session["ClientInfo"];
                if (userSessionObject != null)
                {
                    profileID = userSessionObject.profileID;
                    photo = userSessionObject.profilePhoto;
                    username = userSessionObject.username;
                    isSeller = userSessionObject.isSeller;

                }



                // Categories are fetched once per session and reused afterwards, so category
                // changes only show up for a new session.
                if (Session["ListCategoryInfo"] == null)
                {
                    objListCategory = await ServiceLink.Lookup.GetAllCategories();
                    Session["ListCategoryInfo"] = objListCategory;
                }
                else
                {
                    objListCategory = (List<Category>)Session["ListCategoryInfo"];
                }

                // Each optional session preference keeps its default (0, empty or false) when
                // absent. The casts require the stored values to have exactly these types; any
                // other type throws, which the catch turns into a 400.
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
                ViewBag.fbAppID = ConfigurationManager.AppSettings["FacebookAppID"];
                ViewBag.fbAppKey = ConfigurationManager.AppSettings["FacebookAppSecret"];

                ViewBag.gglAppID = ConfigurationManager.AppSettings["ClientID"];
                ViewBag.gglAppKey = ConfigurationManager.AppSettings["ClientSecret"];
                ViewBag.ListCountries = objCountry;


                // This list comes from LookupFacade with the configured connection string and does
                // not use the session cache above.
                ViewBag.Categories = new LookupFacade().ListCategories(Models.Utilities.getConnectionString());
                return View();
            }
            catch (Exception e)
            {
                // Any failure, such as a failed lookup or a bad session cast, becomes a 400 with
                // the exception text as the status description.
                return new HttpStatusCodeResult(400, e.Message);
            }
        }

        /// <summary>
        /// With no arguments, this returns the first page of 15 sellers with no term, delivery time
        /// or category filter.
        /// </summary>
        public ActionResult DiscoverChefsResults(string term = "", int pageIndex = 1, int PageSize = 15, string DeliveryTime = "", int CategoryID = 0)
        {
            try
            {
                var discoveredChefsViewModel = new DiscoveredChefsViewModel();
                discoveredChefsViewModel.CountryID = 2;
                // A DeliveryTime of "0" means no filter, so the CustomSearch check and the seller
                // queries below all see an empty string.
                if (DeliveryTime == "0") DeliveryTime = "";
                // CustomSearch is set only by a term or a delivery time; a CategoryID on its own
                // leaves it false.
                if (!string.IsNullOrEmpty(term) || !string.IsNullOrEmpty(DeliveryTime))
                {
                    discoveredChefsViewModel.CustomSearch = true;
                }
                // Popular sellers are filtered by term alone, without DeliveryTime, CategoryID or
                // paging.
                discoveredChefsViewModel.PopularSellers = new SellerFacade().GetPopularSeller(2, term, Models.Utilities.getConnectionString());
                discoveredChefsViewModel.AllSellers = new SellerFacade().GetAllSellers(2, term, pageIndex, PageSize, DeliveryTime, CategoryID, Models.Utilities.getConnectionString());
                // The count uses the same term, DeliveryTime and CategoryID as the page query but
                // no paging, so Pager gets the total number of matches.
                discoveredChefsViewModel.SellersCount = new SellerFacade().GetAllSellersCount(2, term, DeliveryTime, CategoryID, Models.Utilities.getConnectionString());
                discoveredChefsViewModel.Pager = new Pager(discoveredChefsViewModel.SellersCount, pageIndex, PageSize);
                return View(discoveredChefsViewModel);
            }
            catch (Exception e)
            {
                return new HttpStatusCodeResult(400, e.Message);
            }
        }
        public ActionResult ChefDetail(int id)
        {
            try
            {
                int sellerID = id;
                SellerMenuViewModel objSellerMenuInfo = new SellerMenuViewModel();
                objSellerMenuInfo.SellerID = sellerID;
                
                // If no seller is returned, reading FolderID throws and the catch returns 400.
                Seller seller = new SellerFacade().GetSellerByID(sellerID, Models.Utilities.getConnectionString());
                objSellerMenuInfo.FolderID = seller.FolderID;
                objSellerMenuInfo.Seller = new SellerFacade().GetSellerByID(sellerID, Models.Utilities.getConnectionString());
               

                return View(objSellerMenuInfo);
            }
            catch (Exception e)
            {
                return new HttpStatusCodeResult(400, e.Message);
            }
        }

      }
}
