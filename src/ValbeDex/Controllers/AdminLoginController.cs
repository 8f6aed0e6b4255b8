/*
 * Handles admin sign-in, password change and sign-out, keeping the signed-in user in
 * Session["UserInfo"]. The login post encrypts the password, sends it with the client IP to
 * Login.LoginMethod, and stores the returned node in the session when it has a positive profileID.
 * ChangePassword reads that same session object, checks the old password against its stored value
 * and writes the new value back after calling Login.ChangePassword. LogOff clears the key, and
 * LoginHelper supplies the client IP used at login.
 */
using System;
using System.Linq;
using System.Net.Mail;
using System.Net.Mime;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Newtonsoft.Json.Linq;
using ValbeDex.ViewModel;
using Utilities;
using Utilities.ExceptionHandler;
using ServiceLink;
using Entity;
using ValbeDex.Helpers.Filters;
using ValbeDex.ViewModel.Login;

namespace ValbeDex.Controllers
{
    /// <summary>
    /// Lists LoginFilterAttribute for ExcludeFilterProvider to drop, so these actions run while
    /// Session["UserInfo"] is null instead of being sent to ~/Home before the user can sign in.
    /// </summary>
    [ExcludeFilter(typeof(LoginFilterAttribute))]
    public class AdminLoginController : Controller
    {
        /// <summary>
        /// Default loggedIn page for app
        /// </summary>
        public ActionResult Index()
        {
            try
            {

            }
            catch (Exception exception)
            {
                ExceptionLog.SaveLog(exception);
            }

            return View();
        }

        /// <summary>
        /// Post MEthod for login
        /// </summary>
        /// <param name="loginViewModel">LoginViewModel</param>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> Index(LoginViewModel loginViewModel)
        {
            try
            {
                // An invalid model re-renders the form with the posted values, as a view rather
                // than the JSON string every other branch returns.
                if (!ModelState.IsValid)
                {
                    return View(loginViewModel);
                }
                // The password is encrypted before it is sent, and ChangePassword relies on the
                // session's stored password being in this same encrypted form.
                loginViewModel.Password = Encryption.GetEncryptedStringOld(loginViewModel.Password);

                // The IP comes from LoginHelper.GetWebIPAddress, and the machine signature is a
                // fixed string for every desktop login.
                SessionObject userSessionObject = await Login.LoginMethod(new LoginRequestModel
                {
                    username = loginViewModel.UserName,
                    password = loginViewModel.Password,
                    IPAddress = this.GetWebIPAddress(),
                    machineSignature = "MachineSignature-Desktop"

                });

                #region user exists successfully

                // A null result, a null node or a profileID of 0 or less all fall through to the
                // "Login Error" response.
                if (userSessionObject != null && userSessionObject.node != null && userSessionObject.node.profileID > 0)
                {
                    // LoginFilterAttribute and both ChangePassword actions test this key to decide
                    // whether a user is signed in.
                    Session["UserInfo"] = userSessionObject.node;
                    return Json((JObject.FromObject(new { status = "SUCCESS", page = "AdminHome" })).ToString(), JsonRequestBehavior.AllowGet);
                }
                #endregion

                #region else error message
                // If we got this far, login failed
                return Json((JObject.FromObject(new { status = "Login Error", page = "AdminLogin" })).ToString(), JsonRequestBehavior.AllowGet);
                #endregion



            }
            catch (Exception ex)
            {
                ExceptionLog.SaveLog(ex);
                // Unlike the other outcomes, this reply carries no page name, only the status
                // "ERROR" and the exception text.
                return Json((JObject.FromObject(new { status = "ERROR", message = ex.Message })).ToString(), JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Default for Change Password
        /// </summary>
        public ActionResult ChangePassword()
        {
            try
            {
                // The cast gives null when the key is missing or was cleared by LogOff, which
                // sends the user back to the login page.
                var user = (User)Session["UserInfo"];

                if (user == null)
                {
                    return RedirectToAction("index");
                }


                ViewBag.name = user.username;
                ViewBag.photo = user.profilePhoto;
                ViewBag.userInfo = user;
            }
            catch (Exception exception)
            {
                ExceptionLog.SaveLog(exception);
            }

            return View();
        }


        /// <summary>
        /// Post for Change Password
        /// </summary>
        /// <param name="changePasswordModel">ViewModel.Login.ChangePassword</param>
        [HttpPost]
        public async Task<ActionResult> ChangePassword(ViewModel.Login.ChangePassword changePasswordModel)
        {
            try
            {
                var userSessionObject = (User)Session["UserInfo"];
                if (userSessionObject == null)
                    return Json(new { uinfo = "User is logged out. Please login to proceed." });



                // Both values are encrypted with the login method's scheme so they can be compared
                // directly with the encrypted password kept in the session.
                string oldPassword = Encryption.GetEncryptedStringOld(changePasswordModel.OldPassword);
                string newPassword = Encryption.GetEncryptedStringOld(changePasswordModel.Password);

                // The old password is checked against the session copy, not against the service.
                if (userSessionObject.password != oldPassword)
                {
                    return Json((JObject.FromObject(new { status = "WrongOldPassword", page = "ChangePassword" })).ToString(), JsonRequestBehavior.AllowGet);
                }
                // Equal encrypted values mean the new password matches the old one, so the request
                // stops before any service call.
                if (newPassword == oldPassword)
                {
                    return Json((JObject.FromObject(new { status = "SameOldPassword", page = "ChangePassword" })).ToString(), JsonRequestBehavior.AllowGet);
                }

                int response = await Login.ChangePassword(new ChangePasswordModel
                {
                    profileID = userSessionObject.profileID,
                    password = newPassword
                });

                // Updating the session copy means a second change in the same session checks its
                // old password against this new value.
                userSessionObject.password = newPassword;
                Session["UserInfo"] = userSessionObject;


                return Json((JObject.FromObject(new { status = "SUCCESS", page = "ChangePassword" })).ToString(), JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                ExceptionLog.SaveLog(ex);
                return Json((JObject.FromObject(new { status = "ERROR", message = ex.Message })).ToString(), JsonRequestBehavior.AllowGet);
            }
        }

        #region Logout

        /// <summary>
        /// used for LogOff
        /// Name for Logout method is used in many .js files
        /// </summary>
        [HttpPost]
        public ActionResult LogOff()
        {
            try
            {

                // After this, LoginFilterAttribute treats the next request as signed out.
                Session["UserInfo"] = null;

                return Json(new
                {
                    Action = "index",
                    Controller = "AdminLogin",
                    message = string.Empty
                });
            }
            catch (Exception)
            {

                return Json(new
                {
                    Action = "index",
                    Controller = "AdminLogin",
                    message = "Some error occured, please try again."
                });
            }

        }

        #endregion Logout
    }

    #region Login_Helpers

    /// <summary>
    /// Class to Get User's system /Mobile IP Address
    /// </summary>
    static class LoginHelper
    {
        /// <summary>
        /// Gets user's system/mobile IP Address
        /// </summary>
        /// <param name="request">The calling object; the address is read from the current HttpContext</param>
        /// <returns>System IP Address</returns>
        public static string GetWebIPAddress(this object request)
        {
            // The extension target is not read, so callers outside a live request would have no
            // HttpContext.Current to use.
            HttpContext httpContext = HttpContext.Current;

            string ip = httpContext.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (!string.IsNullOrEmpty(ip))
            {
                string[] array = ip.Split(',');
                if (array.Length > 0)
                {
                    return array[0];
                }
            }

            // When the header is absent or empty, the address of the direct connection is used
            // instead.
            return httpContext.Request.UserHostAddress;
        }
    }

    #endregion Login_Helpers

}
