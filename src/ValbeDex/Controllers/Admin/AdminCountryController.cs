/*
 * Serves the admin country page and its JSON endpoints. Index requires a session user, loads
 * currency and distance-unit lookup lists once per session, and passes them to the view. The POST
 * actions fetch, edit, toggle and list countries through ServiceLink. Edits and toggles clear the
 * session "ListCountries" entry, and GetCountries refills it. When a service call throws, the
 * exception is swallowed and the JSON carries the default value: an empty Country, an empty string
 * or an empty list.
 */
using Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Entity;
using ServiceLink;

namespace ValbeDex.Controllers.Admin
{
    public class AdminCountryController : Controller
    {
        public async System.Threading.Tasks.Task<ActionResult> Index()
        {
            List<Currency> objListCurrency = new List<Currency>();
            List<DistanceUnit> objListUnit = new List<DistanceUnit>();
            User userInfo = new User();
            // With no user in session, the action redirects to Home before any lookup is fetched.
            if (Session["UserInfo"] != null)
            {
                userInfo = (User)Session["UserInfo"];
            }
            else
            {
                return RedirectToAction("Index", "Home");
            }

            // Each lookup list is fetched from the service only when its session key is empty, and
            // is reused from the session after that.
            if (Session["ListCurrencies"] == null)
            {
                objListCurrency = await ServiceLink.Lookup.GetAllCurrencies();
                Session["ListCurrencies"] = objListCurrency;
            }
            else
            {
                objListCurrency = (List<Currency>)Session["ListCurrencies"];
            }

            if (Session["ListDistanceUnit"] == null)
            {
                objListUnit = await ServiceLink.Lookup.GetAllDistanceUnit();
                Session["ListDistanceUnit"] = objListUnit;
            }
            else
            {
                objListUnit = (List<DistanceUnit>)Session["ListDistanceUnit"];
            }
            ViewBag.ListCurrency = objListCurrency;
            ViewBag.ListDistanceUnit = objListUnit;
            ViewBag.name = userInfo.username;
            ViewBag.photo = userInfo.profilePhoto;
            ViewBag.userInfo = userInfo;
            return View();
        }

        #region Country
        [HttpPost]
        public async System.Threading.Tasks.Task<JsonResult> GetCountry(string id)
        {
            // Int32.Parse runs outside the try, so a non-numeric id throws FormatException out of
            // the action instead of returning an empty result.
            int countryID = Int32.Parse(id);
            Country obj = new Country();
            try
            {
                obj = await ServiceLink.Country.GetCountryByID(countryID);
            }
            catch (Exception ex)
            {

            }
            var jsonResult = Json(new { result = obj });
            // Raising MaxJsonLength stops the serializer's default length limit from rejecting
            // large payloads.
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        [HttpPost]
        public async System.Threading.Tasks.Task<JsonResult> EditCountryConfiguration(Country obj)
        {
            // modifiedBy is overwritten only when a session user exists; otherwise it keeps
            // whatever the model binder set.
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                obj.modifiedBy = userInfo.profileID;
            }
            string result = string.Empty;
            try
            {
                result = await ServiceLink.Country.EditCountryConfiguration(obj);
                 // The cached country list is cleared only when the edit call returns without
                 // throwing.
                 Session["ListCountries"] = null;
            }
            catch (Exception ex)
            {

            }
            var jsonResult = Json(new { result = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        [HttpPost]
        public async System.Threading.Tasks.Task<JsonResult> MarkActiveCountry(string id, bool isActive)
        {
            string result = string.Empty;
            int ID = Int32.Parse(id);
            // The Country sent to the service carries only the id, the active flag and, if a user
            // is logged in, modifiedBy.
            Country obj = new Country();
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                obj.modifiedBy = userInfo.profileID;
            }
            obj.countryID = ID;
            obj.isActive = isActive;
            try
            {
                result = await ServiceLink.Country.MarkCountryActive(obj);
                Session["ListCountries"] = null;
            }
            catch (Exception ex)
            {

            }
            var jsonResult = Json(new { result = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        [HttpPost]
        public async System.Threading.Tasks.Task<JsonResult> GetCountries()
        {
            List<Country> obj = new List<Country>();
            try
            {
                obj = await ServiceLink.Country.GetCountries();
                // The fetched list replaces the session cache that edits and toggles clear.
                Session["ListCountries"] = obj;
            }
            catch (Exception ex)
            {

            }
            var jsonResult = Json(new { result = obj });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }
        #endregion
    }
}
