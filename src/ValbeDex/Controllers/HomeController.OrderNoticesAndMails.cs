/*
 * Handles POST calls that pass notification, order-quantity and order-detail requests to the
 * ServiceLink layer and return each result inside a JSON object under the key "d". It also builds
 * contact and registration emails from HTML templates in App_Data, and renders a paged food
 * search. The notification and order actions catch every exception and still answer with their
 * starting value: an empty string or a new Order. The contact action reads its first template and
 * fills in its placeholders. It then stores the query and sends the message to support, and only
 * after that reads the second template for the acknowledgement sent back to the sender. A nested
 * result class starts an OWIN external-login challenge.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ValbeDex.Helpers;
using ValbeDex.ViewModel;
using ValbeDex.Models;
using System.IO;
using ServiceLink.Facade;
using Newtonsoft.Json;
using Entity;
using System.Threading.Tasks;
using ServiceLink.Entities.Common;
using ValbeDex.Helpers.Filters;
using Microsoft.Owin.Security;

namespace ValbeDex.Controllers
{
    public partial class HomeController : BaseController
    {
        [HttpPost]
        public async Task<JsonResult> AddOrderNotice(Notification note)
        {
            string result = string.Empty;
            // Ticks count 100-nanosecond intervals since 1 January of year 1, so a value of 0
            // gives DateTime.MinValue.
            DateTime currDate = new DateTime(note.noticeDateTicks);
            try
            {
                // If the call throws, result stays empty and the client receives {"d": ""}.
                result = await ServiceLink.Notification.AddOrderNotification(note.title, note.notice, note.senderID, note.receiverID, currDate, note.isSeller);

            }
            catch (Exception ex)
            {

            }
            JsonResult json = Json(new { d = result });
            // Raising the limit to int.MaxValue keeps the serializer from rejecting large payloads
            // under its smaller default maximum length.
            json.MaxJsonLength = int.MaxValue;
            return json;

        }
        [HttpPost]
        public ActionResult SendContactUsEmail(ContactUs ContactUs)
        {
            try
            {
                string bodyEmail = string.Empty;
                string path = Server.MapPath("~/App_Data/EmailTemplates/Contact-us.html");
                string path2 = Server.MapPath("~/App_Data/EmailTemplates/Contact-us-get-back.html");
                StreamReader sr = new StreamReader(path);
                bodyEmail = sr.ReadToEnd();
                sr.Close();
                // Each placeholder is replaced in turn; a null field passed to String.Replace
                // removes the token, leaving empty text in the email.
                bodyEmail = bodyEmail.Replace("[message]", ContactUs.query);
                bodyEmail = bodyEmail.Replace("[emailID]", ContactUs.email);
                bodyEmail = bodyEmail.Replace("[name]", ContactUs.name);
                bodyEmail = bodyEmail.Replace("[phoneNumber]", ContactUs.phone);
                bodyEmail = bodyEmail.Replace("[Address]", ContactUs.Address);

                UserFacade userF = new UserFacade();
                // The record is stored before any mail goes out, so a failed insert means neither
                // email is sent and the catch returns 400.
                int contactUsID = userF.InsertContactUs(ContactUs, Models.Utilities.getConnectionString());

                var sentM = Email.AsyncSendEmailWithAcc("support@homefood.example", "no-reply@homefood.example", "Application Client Query : Contact-us", bodyEmail, true, ContactUs.email, ContactUs.name);

                // The acknowledgement template is read into the same variables; only its [User]
                // token is filled, with the sender's name.
                bodyEmail = string.Empty;
                sr = new StreamReader(path2);
                bodyEmail = sr.ReadToEnd();
                sr.Close();
                bodyEmail = bodyEmail.Replace("[User]", ContactUs.name);

                var msg = Email.AsyncSendEmail(ContactUs.email, "no-reply@homefood.example", "We got it", bodyEmail, true, WhichEmailType: 2);


                return Json(ContactUs.contactUsID);

            }
            catch (Exception ex)
            {
                // Failures in reading a template, storing the record or starting a send all end
                // here, with the exception message as the status description.
                return new HttpStatusCodeResult(400, ex.Message);
            }
        }
        private bool SendSellerRegistrationEmail(string phone, string name, string email)
        {
            bool isSent = false;
            string bodyEmail = string.Empty;
            string path = Server.MapPath("~/App_Data/EmailTemplates/registered-seller.html");
            try
            {

                // The registration template is sent as read, with no placeholders replaced.
                StreamReader sr = new StreamReader(path);
                bodyEmail = sr.ReadToEnd();
                sr.Close();
                var mail = Email.AsyncSendEmail(emailAccount: email, sender: "order@homefood.example", subject: "Allano Seller Registeration Application - InCompleted", body: bodyEmail, isBodyHtml: true);

            }
            catch (Exception ex)
            {

            }

            return isSent;
        }
        private bool SendBuyerRegistrationEmail(string phone, string name, string email)
        {
            bool isSent = false;
            string bodyEmail = string.Empty;
            string path = Server.MapPath("~/App_Data/EmailTemplates/registered-buyer.html");
            try
            {

                // The buyer template is handled the same way as the seller one, only with a
                // different file and subject.
                StreamReader sr = new StreamReader(path);
                bodyEmail = sr.ReadToEnd();
                sr.Close();
                var mail = Email.AsyncSendEmail(emailAccount: email, sender: "order@homefood.example", subject: "Allano - Joined as Buyer:", body: bodyEmail, isBodyHtml: true);

            }
            catch (Exception ex)
            {

            }

            return isSent;
        }
        [HttpPost]
        public async Task<JsonResult> MarkNoitceRead(int id, bool isSeller)
        {
            string result = string.Empty;
            try
            {
                result = await ServiceLink.Notification.MarkNoitceRead(id, isSeller);

            }
            catch (Exception ex)
            {

            }
            JsonResult json = Json(new { d = result });
            json.MaxJsonLength = int.MaxValue;
            return json;

        }
        [HttpPost]
        public async Task<JsonResult> ChangeItemQuantity(int id, string price, string totalPrice, int quantity)
        {
            string result = string.Empty;
            try
            {
                // Price and total are passed on as the strings received, without parsing here.
                result = await ServiceLink.Order.changeItemQuantity(id, price, totalPrice, quantity);

            }
            catch (Exception ex)
            {

            }
            JsonResult json = Json(new { d = result });
            json.MaxJsonLength = int.MaxValue;
            return json;

        }
        [HttpPost]
        public async Task<JsonResult> GetOrderDetails(string id)
        {
            // The parse sits outside the try, so a non-numeric or null id throws instead of
            // returning the default empty Order.
            int orderID = int.Parse(id);
            Entity.Order obj = new Entity.Order();
            try
            {
                // If the lookup fails, obj keeps the new empty Order created above and that is
                // serialized instead.
                obj = await ServiceLink.Order.GetOrderDetail(orderID);
            }
            catch (Exception ex)
            {

            }
            JsonResult json = Json(new { d = obj });
            json.MaxJsonLength = int.MaxValue;
            return json;

        }
        /// <summary>
        /// Returning this result from an action makes the OWIN middleware send the user to the
        /// named external login provider.
        /// </summary>
        private class ChallengeResult : HttpUnauthorizedResult
        {
            public ChallengeResult(string provider, string redirectUri)
            {
                LoginProvider = provider;
                RedirectUri = redirectUri;
            }

            public string LoginProvider { get; set; }
            public string RedirectUri { get; set; }

            public override void ExecuteResult(ControllerContext context)
            {
                // RedirectUri is where the middleware sends the browser once the provider has
                // authenticated the user.
                var properties = new AuthenticationProperties { RedirectUri = RedirectUri };
                context.HttpContext.GetOwinContext().Authentication.Challenge(properties, LoginProvider);
            }
        }


        public ActionResult MainSearchResults(string term = "",
                                                         int pageIndex = 1, int PageSize = 15)
        {
            try
            {
                DiscoveredFoodViewModel vm = new DiscoveredFoodViewModel();

                // The country is fixed at 2 for both the list query and the count query.
                vm.CountryID = 2;

                // The empty strings and 0 leave the other filters unset; the count call passes the
                // same values so the total matches the listed foods.
                vm.AllFoods = new MealFacade().GetAllFoods(vm.CountryID, term, pageIndex, PageSize, "", "", "", 0,

                    Models.Utilities.getConnectionString());


                vm.FoodsCount = new MealFacade().GetAllFoodsCount(vm.CountryID, term, "", "", "", 0,
                   Models.Utilities.getConnectionString());

                // The pager gets the full match count with the current page index and page size,
                // which default to 1 and 15.
                vm.Pager = new Pager(vm.FoodsCount, pageIndex, PageSize: PageSize);

                return View(vm);
            }
            catch (Exception ex)
            {
                return new HttpStatusCodeResult(400, ex.Message);
            }

        }



    }
}
