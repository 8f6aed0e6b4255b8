/*
 * Handles the home controller's account requests: a meal detail page with cached categories,
 * Facebook and Google external login, e-mail subscription, coupon checks, registration, login,
 * password recovery, logout and JSON seller lists. Login state lives in the ASP.NET session.
 * ClientLogin stores a Client under "ClientInfo", MealDetail and CheckCouponExist read it, and
 * LogOff clears it. Registration and login encrypt the plain password with the same
 * Utilities.Encryption call so stored and checked values match. They then choose a UserFacade
 * lookup from the isGoogle and isFacebook flags. Most actions turn exceptions into a 400 response
 * carrying the message, while the three seller lists fall back to an empty list.
 */
using DataTables.AspNet.Core;
using Entity;
using Facebook;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;
using Newtonsoft.Json;
using ServiceLink.Facade;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using ValbeDex.Helpers;
using ValbeDex.Helpers.Filters;
using ValbeDex.Models;
using Utilities;

namespace ValbeDex.Controllers
{
    public partial class HomeController : BaseController
    {
        // GET: Meals
        public async Task<ActionResult> MealDetail()
        {
            List<Category> objListCategory = new List<Category>();
            int profileID = 0;
            string photo = string.Empty;
            string username = string.Empty;
            // The "ClientInfo" entry is written by ClientLogin; visitors without it keep profileID
            // 0 and empty photo and username strings in the ViewBag.
            Client userSessionObject = (Client)Session["ClientInfo"];
            if (userSessionObject != null)
            {
                profileID = userSessionObject.profileID;
                photo = userSessionObject.profilePhoto;
                username = userSessionObject.username;
            }
            // Categories are fetched once per session and cached under "ListCategoryInfo". Later
            // requests reuse that list without calling the lookup service, and LogOff does not
            // clear it.
            if (Session["ListCategoryInfo"] == null)
            {
                objListCategory = await ServiceLink.Lookup.GetAllCategories();
                Session["ListCategoryInfo"] = objListCategory;
            }
            else
            {
                objListCategory = (List<Category>)Session["ListCategoryInfo"];
            }

            ViewBag.ListCategories = objListCategory;

            ViewBag.profileID = profileID;
            ViewBag.photo = photo;
            ViewBag.username = username;

            return View();
        }


        /// <summary>
        /// Builds the Facebook callback address from the current request's scheme, host and port,
        /// with query and fragment dropped and the path set to what Url.Action gives for
        /// facebookCallback. Facebook() and FacebookCallback both read this property, so the
        /// redirect_uri sent when asking for the code matches the one sent when exchanging it, as
        /// the OAuth exchange requires.
        /// </summary>
        private Uri RedirectUri
        {
            get
            {

                var uriBuilder = new UriBuilder(Request.Url);

                uriBuilder.Query = null;
                uriBuilder.Fragment = null;
                uriBuilder.Path = Url.Action("facebookCallback");
                return uriBuilder.Uri;
            }
        }
        [AllowAnonymous]
        public ActionResult Facebook()
        {
            // Sends the browser to Facebook's authorization dialog asking for an authorization
            // code with email scope. Facebook then returns to RedirectUri with that code as the
            // "code" query value.
            var fb = new FacebookClient();
            var loginUrl = fb.GetLoginUrl(new
            {
                client_id = ConfigurationManager.AppSettings["FacebookAppID"],
                redirect_uri = RedirectUri.AbsoluteUri,
                response_type = "code",
                scope = "email" // Add other permissions as needed
            });


            return Redirect(loginUrl.AbsoluteUri);
        }

        public ActionResult FacebookCallback(string code)
        {
            var fb = new FacebookClient();
            // Exchanges the authorization code for an access token. The token is kept in the
            // session and set on the client so the following Graph request is authorized.
            dynamic result = fb.Post("oauth/access_token", new
            {
                client_id = ConfigurationManager.AppSettings["FacebookAppID"],
                client_secret = ConfigurationManager.AppSettings["FacebookAppSecret"],
                redirect_uri = RedirectUri.AbsoluteUri,
                scope = "email",
                code = code
            });
            dynamic accessToken = result.access_token;
            Session["AccessToken"] = accessToken;
            fb.AccessToken = accessToken;
            // Get the user's information
            dynamic me = fb.Get("me?fields=link,first_name,currency,last_name,email,gender,locale,timezone,verified,picture,age_range");
            string email = me.email;
            string lastname = me.last_name;
            string images = me.picture.data.url;

            // Set the auth cookie
            FormsAuthentication.SetAuthCookie(email, false);
            return RedirectToAction("Index", "Home");
        }

        public ActionResult Login(string returnUrl)
        {
            return new ChallengeResult("Google",
                              Url.Action("ExternalLoginCallback", "Home",
                                  new { ReturnUrl = returnUrl }));
        }

        public void SignIn(string ReturnUrl = "/", string type = "")
        {
            // Issues an OWIN authentication challenge for the Google middleware and writes no
            // response itself. The middleware turns the challenge into a redirect when the request
            // ends, later returning to the relative "GoogleLoginCB/" address.
            HttpContext.GetOwinContext().Authentication.Challenge(
                new AuthenticationProperties { RedirectUri = "GoogleLoginCB/" }, "Google"
                );
        }

        public ActionResult ExternalLoginCallback(string returnUrl)
        {

            // Url.IsLocalUrl accepts only paths on this site, so "/Home/Index" is followed while
            // an absolute URL on another host, or a null returnUrl, sends the user to "/".
            return new RedirectResult(Url.IsLocalUrl(returnUrl) ? returnUrl : "/");
        }


        public ActionResult Subscribe(string Email)
        {
            try
            {
                SubscriptionEmail obj = new SubscriptionEmail();
                // A stored address yields a SubscriptionID above zero. If SubscriptionID is null,
                // the lifted comparison "null > 0" is false, so that case also goes to the insert
                // branch.
                int? id = new UserFacade().CheckSubscriptionEmail(Email, Models.Utilities.getConnectionString()).SubscriptionID;
                if (id > 0)
                {
                    // Thrown only to reach the catch block, which sends the message back in a 400
                    // response body.
                    throw new Exception("your email already subscribed.");
                }
                else
                {
                    obj.email = Email;
                    new UserFacade().InsertSubscriptionEmail(obj, Models.Utilities.getConnectionString());
                }
                // Returns whatever SubscriptionID the object carries after InsertSubscriptionEmail
                // has run.
                return Json(obj.SubscriptionID, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // The message is written straight into the response body because
                // HttpStatusCodeResult(400) carries no text; the client reads the reason from the
                // body.
                HttpContext.Response.StatusCode = 400;
                this.HttpContext.Response.Write(ex.Message);
                return new HttpStatusCodeResult(400);
            }
        }

        public ActionResult CheckCouponExist(string Coupon)
        {
            try
            {
                // A missing session yields 401 directly, outside the exception path, so callers
                // can tell "not logged in" from an invalid coupon.
                Client UserInfo = (Client)Session["ClientInfo"];
                if (UserInfo == null)
                {
                    return new HttpStatusCodeResult(401);
                }
                // The coupon passes only if all three checks hold: the offer exists (OfferID above
                // zero), a user offer exists for this profile (UserOfferID above zero), and that
                // user offer is not expired. Each failure throws, and the catch returns 400 with
                // the message as the status description; success returns the OfferID.
                Offer obj = new AdminFacade().CheckCouponExist(Coupon, Models.Utilities.getConnectionString());
                if (obj.OfferID > 0)
                {
                    UserOffer uobj = new UserFacade().CheckCouponExist(obj.OfferID, UserInfo.profileID, Models.Utilities.getConnectionString());
                    if (uobj.UserOfferID > 0)
                    {
                        if (uobj.isExpired)
                        {
                            throw new Exception("Offer has been expired.");
                        }
                    }
                    else
                    {
                        throw new Exception("Offer does not exist for current user.");
                    }

                }
                else
                {
                    throw new Exception("Invalid Coupon.");
                }

                return Json(obj.OfferID, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }

        [HttpPost]
        public ActionResult CheckEmail(string email, bool isFacebook, bool isGoogle)
        {
            User user = new User();
            try
            {
                // If both flags are true, the Google lookup wins; with neither flag, the plain
                // lookup by e-mail is used. A found profile returns the string "Exist", otherwise
                // JSON true.
                if (isGoogle)
                    user = new UserFacade().CheckGoogleLogin(email, Models.Utilities.getConnectionString());
                else if (isFacebook)
                    user = new UserFacade().CheckFacebookLogin(email, Models.Utilities.getConnectionString());
                else
                {
                    user = new UserFacade().GetUserByEmail(email, Models.Utilities.getConnectionString());
                }

                if (user.profileID > 0)
                {
                    return Json("Exist");
                }
                return Json(true);
            }
            catch (Exception ex)
            {
                HttpContext.Response.StatusCode = 400;
                this.HttpContext.Response.Write(ex.Message);
                return new HttpStatusCodeResult(400);
            }
        }

        [HttpPost]
        public async Task<JsonResult> ReconverPassword(string email)
        {
            bool isExists = false;
            try
            {
                // The response reports isExists false both when the service says the address is
                // unknown and when the call throws.
                isExists = await ServiceLink.ClientRegistration.CheckEmailIfExists(email);

            }
            catch (Exception ex)
            {

            }
            var jsonResult = Json(new { isExists = isExists });
            // Raising MaxJsonLength keeps JavaScriptSerializer from rejecting a large payload; the
            // same setting is used on the JSON results below.
            jsonResult.MaxJsonLength = int.MaxValue;

            return jsonResult;

        }
        [HttpPost]
        public async Task<JsonResult> RecoverPassword(int UserID, string Password)
        {
            int isExists = 0;
            try
            {
                // The UserID argument is replaced by the session's "RecoverUserID" value; a
                // missing entry converts to 0. The new password goes through the same encryption
                // as registration so later custom logins compare equal.
                UserID = Convert.ToInt32(Session["RecoverUserID"]);
                Password = Utilities.Encryption.GetEncryptedStringOld(Password, false);
                isExists = await ServiceLink.Login.RecoverPassword(UserID, Password);

            }
            catch (Exception ex)
            {

            }
            var jsonResult = Json(new { isExists = isExists });
            jsonResult.MaxJsonLength = int.MaxValue;

            return jsonResult;

        }

        [HttpPost]
        public ActionResult JoinAllano(string email, string username, string password, bool isSeller, bool isFacebook, bool isGoogle, string AppID)
        {
            // The GUID is used only as the FolderID of a new seller.
            string guid = Guid.NewGuid().ToString();

            string passwordE = string.Empty;
            // Social sign-ups send no password, so passwordE stays empty for them.
            if (!string.IsNullOrEmpty(password))
                passwordE = Utilities.Encryption.GetEncryptedStringOld(password, false);
            User user = new User();
            try
            {
                if (isGoogle)
                    user = new UserFacade().CheckGoogleLogin(email, Models.Utilities.getConnectionString());
                else if (isFacebook)
                    user = new UserFacade().CheckFacebookLogin(email, Models.Utilities.getConnectionString());
                else
                {
                    user = new UserFacade().CheckCustomLogin(email, passwordE, Models.Utilities.getConnectionString());
                }

                // An exact match for the chosen login method means the account is already set up
                // for it, so nothing is written and "Exist" is returned.
                if (user.profileID > 0)
                {
                    return Json("Exist");
                }
                // An account with this e-mail but a different login method gets the social flag
                // turned on and is updated. The existing profileID is returned, and no second user
                // is created.
                user = new UserFacade().GetUserByEmail(email, Models.Utilities.getConnectionString());
                if (user.profileID > 0)
                {
                    if (isGoogle)
                    {
                        user.isGoogle = true;
                    }
                    if (isFacebook)
                    {
                        user.isFacebook = true;
                    }
                    new UserFacade().UpdateUser(user, Models.Utilities.getConnectionString());
                    return Json(user.profileID);
                }
                // The new user stores AppID as its token, which ClientLogin later compares for
                // social logins. The session entry and the seller and role rows below all use
                // user.profileID as it stands after InsertUser.
                user = new User();
                user.username = username;
                user.password = passwordE;
                user.email = email;
                user.isFacebook = isFacebook;
                user.isGoogle = isGoogle;
                user.token = AppID;
                user.isSeller = isSeller;
                new UserFacade().InsertUser(user, Models.Utilities.getConnectionString());
                Session["JoinedProfileID"] = user.profileID;
                // Sellers also get a Seller row with the GUID folder and registrationStatusID 2,
                // plus role 3. Every other user gets role 4.
                if (isSeller)
                {
                    Seller seller = new Seller();
                    seller.profileID = user.profileID;
                    seller.FolderID = guid;
                    seller.registrationStatusID = 2;
                    new SellerFacade().InsertSeller(seller, Models.Utilities.getConnectionString());

                    UserRole role = new UserRole();
                    role.profileID = user.profileID;
                    role.roleID = 3;
                    user.isActive = true;
                    user.isDeleted = false;
                    new UserFacade().InsertUserRole(role, Models.Utilities.getConnectionString());
                }
                else
                {
                    UserRole role = new UserRole();
                    role.profileID = user.profileID;
                    role.roleID = 4;
                    user.isActive = true;
                    user.isDeleted = false;
                    new UserFacade().InsertUserRole(role, Models.Utilities.getConnectionString());
                }


                return Json(user.profileID);
            }
            catch (Exception ex)
            {
                HttpContext.Response.StatusCode = 400;
                this.HttpContext.Response.Write(ex.Message);
                return new HttpStatusCodeResult(400);
            }
        }
        [HttpPost]
        public ActionResult ClientLogin(string email, string password, bool isFacebook, bool isGoogle, string AppID)
        {
            string passwordE = "";
            if (!string.IsNullOrEmpty(password))
                passwordE = Utilities.Encryption.GetEncryptedStringOld(password, false);

            User user = new User();
            try
            {
                if (isGoogle)
                    user = new UserFacade().CheckGoogleLogin(email, Models.Utilities.getConnectionString());
                else if (isFacebook)
                    user = new UserFacade().CheckFacebookLogin(email, Models.Utilities.getConnectionString());
                else
                {
                    user = new UserFacade().CheckCustomLogin(email, passwordE, Models.Utilities.getConnectionString());
                }

                // A login is rejected when no profile matched. It is also rejected when a Facebook
                // or Google login sends an empty AppID or one that differs from the token saved at
                // registration. For example, isGoogle true with AppID "" fails even when the
                // Google lookup found the profile. All of these cases give the same message.
                if (user.profileID == 0 || ((isFacebook || isGoogle) && (string.IsNullOrEmpty(AppID) || user.token != AppID)))
                {
                    throw new Exception("Email does not exist.");
                }

                // profilePhoto and username are not set here, so MealDetail shows their default
                // values for users who logged in this way.
                Client obj = new Client { profileID = user.profileID, countryID = user.countryID, email = user.email, isSeller = user.isSeller, firstName = user.firstName, phoneNumber = user.phoneNumber };
                Session["ClientInfo"] = obj;
                return Json(user.profileID);
            }
            catch (Exception ex)
            {
                HttpContext.Response.StatusCode = 400;
                this.HttpContext.Response.Write(ex.Message);
                return new HttpStatusCodeResult(400);
            }
        }

        [HttpPost]
        public ActionResult ForgotPassword(string email)
        {
            try
            {
                User user = new UserFacade().GetUserByEmail(email, Models.Utilities.getConnectionString());

                if (user.profileID == 0)
                {
                    throw new Exception("Email does not exists.");
                }
                else
                {
                    var request = HttpContext.Request;
                    Uri webUri = request.Url;
                    string encryptuserid = Utilities.Encryption.GetEncryptedStringOld(user.profileID.ToString(), false);
                    var changepasswordUrl = webUri.Scheme + "://" + webUri.Host + ":" + webUri.Port + "/Home/RecoverPassword/?id=" + encryptuserid;
                    SendForgotPasswordEmail(email, user.firstName, changepasswordUrl);
                }

                return Json(true);
            }
            catch (Exception ex)
            {
                HttpContext.Response.StatusCode = 400;
                this.HttpContext.Response.Write(ex.Message);
                return new HttpStatusCodeResult(400);
            }
        }
        public ActionResult LogOff()
        {
            try
            {
                // Each listed key is set to null instead of ending the whole session.
                // "ListCategoryInfo", "RecoverUserID", "JoinedProfileID" and "AccessToken" keep
                // their values.
                Session["ClientInfo"] = null;

                Session["FolderID"] = null;
                Session["SellerID"] = null;
                Session["countryID"] = null;
                Session["currency"] = null;
                Session["unit"] = null;
                Session["halal"] = null;
                return RedirectToAction("Index", "Home");
            }
            catch (Exception ex)
            {
                return Json(new
                {
                    action = "index",
                    controller = "Home",
                    errormessage = "Some error occured, please try again."
                });
            }
        }

        private bool SendForgotPasswordEmail(string email, string name, string link)
        {
            bool emailStatus = false;
            String MailBody = "";
            // Reads the HTML template from App_Data and fills the [Name] and [Link] placeholders;
            // a null name becomes an empty string after trimming. The method returns true once the
            // send call returns without throwing. Any exception is rethrown to ForgotPassword,
            // which turns it into a 400 response.
            string FullTemplatePath = Server.MapPath("~/App_Data/EmailTemplates/forgot-password.html");
            //Reads file
            try
            {
                StreamReader str = new StreamReader(FullTemplatePath);
                MailBody = str.ReadToEnd();
                str.Close();

                MailBody = MailBody.Replace("[Name]", (name ?? string.Empty).Trim());
                MailBody = MailBody.Replace("[Link]", link);
                Emailer emailer = new Emailer();
                bool SendEmail = Email.AsyncSendEmail(email, "no-reply@shop.example", "Forgot Password", MailBody, true, 2);
                emailStatus = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return emailStatus;
        }

        [HttpPost]
        public async Task<JsonResult> GetFeaturedSellers(string dateTimeTick, string country)
        {
            // dateTimeTick is read as DateTime ticks, so "0" gives DateTime.MinValue. Because
            // long.Parse and GetCountryID run before the try, bad input there throws out of the
            // action, while service failures only leave the list empty, giving {"data":[]}.
            DateTime currDate = new DateTime(long.Parse(dateTimeTick));
            List<SellerMeals> obj = new List<SellerMeals>();
            int countryID = GetCountryID(country);
            try
            {
                obj = await ServiceLink.Seller.GetFeaturedSellers(currDate, countryID);
            }
            catch (Exception ex)
            {
            }
            var jsonResult = Json(new { data = obj });
            jsonResult.MaxJsonLength = int.MaxValue;

            return jsonResult;
        }

        [HttpPost]
        public async Task<JsonResult> GetLatestSellers(string country)
        {
            // Same pattern as GetFeaturedSellers without a date: a failed service call yields an
            // empty data array.
            List<SellerMeals> obj = new List<SellerMeals>();
            int countryID = GetCountryID(country);
            try
            {
                obj = await ServiceLink.Seller.GetLatestSellers(countryID);
            }
            catch (Exception ex)
            {
            }
            var jsonResult = Json(new { data = obj });
            jsonResult.MaxJsonLength = int.MaxValue;

            return jsonResult;
        }

        [HttpPost]
        public async Task<JsonResult> GetPopularSellers(string country)
        {
            List<SellerMeals> obj = new List<SellerMeals>();

            // The country string is converted the same way as in the other seller lists before the
            // service call.
            int countryID = GetCountryID(country);


            try
            {
                obj = await ServiceLink.Seller.GetPopularSellers(countryID);
            }
            catch (Exception ex)
            {
            }

            var jsonResult = Json(new { data = obj });
            jsonResult.MaxJsonLength = int.MaxValue;

            return jsonResult;
        }

        [HttpPost]
        public async Task<JsonResult> PostSearchByAddress(string address)
        {
            List<SellerMeals> objIn = new List<SellerMeals>();

            int countryID = 0;
            // The country comes from the session rather than the request and defaults to 0 when
            // absent, for example after LogOff.
            if (Session["countryID"] != null)
            {
                countryID = (int)Session["countryID"];
            }

            try
            {
                objIn = await ServiceLink.Seller.SellerSearchByAddress(address, countryID);
            }
            catch (Exception ex)
            {
                Utilities.ExceptionHandler.ExceptionLog.SaveLog(ex);
                // After logging the exception, the anonymous object's ToString text, such as "{
                // status = ERROR, errorMessage = ... }", is serialized as a JSON string rather
                // than as an object.
                return Json(((new { status = "ERROR", errorMessage = ex.Message }).ToString()), JsonRequestBehavior.AllowGet);
            }

            var jsonResult = Json(new { data = objIn }, JsonRequestBehavior.AllowGet);
            // A fixed limit of 500000000 characters is used here instead of int.MaxValue, and GET
            // requests are allowed for this result.
            jsonResult.MaxJsonLength = 500000000;

            return jsonResult;
        }
    }
}
