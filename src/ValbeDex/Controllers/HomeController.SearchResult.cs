/*
 * Builds the search results page by reading visitor and profile settings from session state and
 * passing them to the view through ViewBag. The category list is fetched once per session through
 * Lookup and cached in session, so later requests skip the lookup. Any session value that is
 * absent falls back to a default of zero, an empty string or false.
 */
namespace ValbeDex.Controllers
{
    using Entity;
    using ServiceLink;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Threading.Tasks;
    using System.Web.Mvc;
    using Category = Entity.Category;

    public partial class HomeController : BaseController
    {
        public async Task<ActionResult> SearchResult()
        {
            List<Category> objListCategory = new List<Category>();
            int profileID = 0;
            string photo = string.Empty;
            string username = string.Empty;
            // Nullable because the client's flag is copied as is; stays false when nobody is
            // signed in.
            bool? isSeller = false;
            int countryID = 0;
            string currency = string.Empty;
            string unit = string.Empty;
            bool isHalal = false;
            // A null result means no signed-in client, so the profile fields keep their defaults.
            Client userSessionObject = (Client)Session["ClientInfo"];

            if (userSessionObject != null)
            {
                profileID = userSessionObject.profileID;
                photo = userSessionObject.profilePhoto;
                username = userSessionObject.username;
                isSeller = userSessionObject.isSeller;
            }

            // The first request in a session awaits the lookup and stores the list; later requests
            // cast the stored object back, so this key must only ever hold a List of Category.
            if (Session["ListCategoryInfo"] == null)
            {
                objListCategory = await Lookup.GetAllCategories();
                Session["ListCategoryInfo"] = objListCategory;
            }
            else
            {
                objListCategory = (List<Category>)Session["ListCategoryInfo"];
            }

            // Each setting is read only when present, and the direct casts throw if a value of
            // another type was stored under the key.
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

            ViewBag.fbAppID = ConfigurationManager.AppSettings["FacebookAppID"];
            ViewBag.fbAppKey = ConfigurationManager.AppSettings["FacebookAppSecret"];
            ViewBag.gglAppID = ConfigurationManager.AppSettings["ClientID"];
            ViewBag.gglAppKey = ConfigurationManager.AppSettings["ClientSecret"];
            ViewBag.CountryID = countryID;
            ViewBag.Currency = currency;
            ViewBag.unit = unit;
            ViewBag.halal = isHalal;
            ViewBag.ListCategories = objListCategory;
            ViewBag.profileID = profileID;
            ViewBag.photo = photo;
            ViewBag.username = username;
            ViewBag.isSeller = isSeller;

            return View();
        }
    }
}
