/*
 * Two controller actions, CheckOut and SellerProfile, fill ViewBag with user, preference and
 * lookup data and then render their default views. Each reads the signed-in Client from session
 * and falls back to zero, empty or false values when none is stored. Each also reads country,
 * currency, unit and halal preferences from session keys. The category list is fetched from the
 * lookup service once per session and then reused by both actions. CheckOut also loads countries
 * and cities on every call, while SellerProfile passes Facebook and Google settings from the app
 * configuration instead.
 */
using DataTables.AspNet.Core;
using DataTables.AspNet.Mvc5;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Mvc;
using Entity;
using ValbeDex.Helpers.Filters;
using Utilities;
using Facebook;
using System.Web;

namespace ValbeDex.Controllers
{
    public partial class HomeController : BaseController
    {
        public async Task<ActionResult> CheckOut()
        {
            List<Category> objListCategory = new List<Category>();
            List<Country> objCountry = new List<Country>();
            List<City> objCity = new List<City>();
            int profileID = 0;
            string photo = string.Empty;
            string username = string.Empty;
            bool? isSeller = false;
            int countryID = 0;
            string currency = string.Empty;
            string unit = string.Empty;
            bool isHalal = false;
            // When no Client is stored, the defaults above stay in place, so a visitor without one
            // gets profileID 0, an empty photo and username, and isSeller false.
            Client userSessionObject = (Client)Session[Global.ClientInfo.ToString()];
            if (userSessionObject != null)
            {
                profileID = userSessionObject.profileID;
                photo = userSessionObject.profilePhoto;
                username = userSessionObject.username;
                isSeller = userSessionObject.isSeller;
            }
            // The first request in a session calls the service and stores the list under this key.
            // Later requests from either action read back that same list object instead of calling
            // the service again.
            if (Session[Global.ListCategoryInfo.ToString()] == null)
            {
                objListCategory = await ServiceLink.Lookup.GetAllCategories();
                Session[Global.ListCategoryInfo.ToString()] = objListCategory;
            }
            else
            {
                objListCategory = (List<Category>)Session[Global.ListCategoryInfo.ToString()];
            }

            // Each preference is read only when its key is present. These casts unbox, so a
            // countryID stored as anything but an int, such as a long or a string, throws
            // InvalidCastException; the same holds for halal with bool.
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
            // Countries and cities are not cached, so these two service calls run one after the
            // other on every CheckOut request.
            objCountry = await ServiceLink.Lookup.GetCountries();
            objCity = await ServiceLink.Lookup.GetCities();
            ViewBag.CountryID = countryID;
            ViewBag.Currency = currency;
            ViewBag.unit = unit;
            ViewBag.halal = isHalal;
            ViewBag.ListCategories = objListCategory;
            ViewBag.ListCountries = objCountry;
            ViewBag.ListCities = objCity;
            ViewBag.profileID = profileID;
            ViewBag.photo = photo;
            ViewBag.username = username;
            ViewBag.isSeller = isSeller;
            // With no view name given, MVC renders the view named after the action, here CheckOut.
            return View();
        }
        /// <summary>
        /// Follows the same session and category steps as CheckOut, but sends no country or city
        /// lists to the view.
        /// </summary>
        public async Task<ActionResult> SellerProfile()
        {
            List<Category> objListCategory = new List<Category>();
            int profileID = 0;
            string photo = string.Empty;
            string username = string.Empty;
            int countryID = 0;
            string currency = string.Empty;
            string unit = string.Empty;
            bool isHalal = false;
            bool? isSeller = false;
            Client userSessionObject = (Client)Session[Global.ClientInfo.ToString()];
            if (userSessionObject != null)
            {
                profileID = userSessionObject.profileID;
                photo = userSessionObject.profilePhoto;
                username = userSessionObject.username;
                isSeller = userSessionObject.isSeller;
            }
            if (Session[Global.ListCategoryInfo.ToString()] == null)
            {
                objListCategory = await ServiceLink.Lookup.GetAllCategories();
                Session[Global.ListCategoryInfo.ToString()] = objListCategory;
            }
            else
            {
                objListCategory = (List<Category>)Session[Global.ListCategoryInfo.ToString()];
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
            // AppSettings returns null for a key missing from configuration, so the view then
            // receives null rather than an error.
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
