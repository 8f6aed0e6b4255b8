/*
 * Base MVC controller with shared helpers for order emails and in-app notices. Both email methods
 * build a link to /Seller/RedirectToOrder that carries an encrypted "profileID,orderID,Redirect"
 * string. They then load an HTML template from App_Data/EmailTemplates, fill its placeholders, and
 * embed an item table built by GenerateOrderItemsList. NewOrderNotification stores a notice from
 * buyer to seller. The email methods read the current request and use Server.MapPath, so they work
 * only while a request is being handled.
 */
using Entity;
using ServiceLink.Facade;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Web.Mvc;
using ValbeDex.Models;
using Utilities;

namespace ValbeDex.Controllers
{
    public class BaseController : Controller
    {
        public BaseController()
        { }
        public Boolean SendNewOrderEmail(Int32 profileID, string name, string email, int orderID , string Amount, string pickuptime, string Redirect)
        {
            Boolean isSent = false;
            string MailBody = "";

            string FullTemplatePath = Server.MapPath("~/App_Data/EmailTemplates/NewOrder.html");
            try
            {
                var ReuestURL = HttpContext.Request.Url;
                // Fields are joined in the order profile, order, redirect. For example, profile 5,
                // order 12 and Redirect "buyer" give "5,12,buyer" before encryption, and the
                // receiving action must split them in that order.
                string encryptedstr = profileID.ToString() + "," + orderID + "," + Redirect;
                encryptedstr = Encryption.GetEncryptedStringOld(encryptedstr, false);
                var RedirectLink = ReuestURL.Scheme + "://" + ReuestURL.Host + ":" + ReuestURL.Port + "/Seller/RedirectToOrder/?Order=" + encryptedstr;
                StreamReader sReaderSupport = new StreamReader(FullTemplatePath);
                MailBody = sReaderSupport.ReadToEnd();
                sReaderSupport.Close();

                // Replace swaps every occurrence of a token. This template mixes [..] and @..
                // tokens, and each must match the template text exactly or it is left in the mail.
                MailBody = MailBody.Replace("[Name]", name);
                MailBody = MailBody.Replace("@Amount", Amount.ToString());
                MailBody = MailBody.Replace("[Link]", RedirectLink);
                MailBody = MailBody.Replace("@PickUp", pickuptime);
                // Each email runs its own database query for the order's items.
                MailBody = MailBody.Replace("@OrderItems", GenerateOrderItemsList(orderID));

                // The message goes to both the customer's address and the fixed order mailbox.
                String[] ToEmails = { email, "order@orders.example" };
                Models.Email.AsyncSendMassEmail(ToEmails, "order@orders.example", "Allano New Order " + "", MailBody, true);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return isSent;
        }
        public string GenerateOrderItemsList(Int32 orderID)
        {
            StringBuilder sb = new StringBuilder("<h2>Order Items</h2>");
            sb.Append("<table id='MoveQuestionnairetable' class='table table-borderless add-menu-cart'>");
            sb.Append("<thead>");
            sb.Append("<tr><td><strong>Item Name</strong> </td>");
            sb.Append("<td><strong>Quantity</strong></td></tr>");
            sb.Append("</thead>");
            sb.Append("<tbody>");
            // Rows come from OrderFacade through the app connection string. An order with no items
            // still yields the heading and the header row, with an empty body.
            List<OrderItem> OrderItems = new OrderFacade().GetOrderItemsByOrderID(orderID, Models.Utilities.getConnectionString());
            foreach (var item in OrderItems)
            {
                 sb.Append("<tr>");
                 sb.Append("<td>"+item.title + "</td>");
                 sb.Append("<td>"+ item.quantity + "</td></tr>");
            }
            sb.Append("</tbody></table>");

            return sb.ToString();
        }
        public Boolean SendChangeOrderStatusEmail(Int32 profileID, string name, string email, int orderID, string Amount, string pickuptime, string Redirect , string NewStatus)
        {
            Boolean isSent = false;
            string MailBody = "";

            string FullTemplatePath = Server.MapPath("~/App_Data/EmailTemplates/OrderStatus.html");
            try
            {
                var ReuestURL = HttpContext.Request.Url;

                string encryptedstr = profileID.ToString() + "," + orderID + "," + Redirect;
                encryptedstr = Encryption.GetEncryptedStringOld(encryptedstr, false);
                var RedirectLink = ReuestURL.Scheme + "://" + ReuestURL.Host + ":" + ReuestURL.Port + "/Seller/RedirectToOrder/?Order=" + encryptedstr;
                StreamReader sReaderSupport = new StreamReader(FullTemplatePath);
                MailBody = sReaderSupport.ReadToEnd();
                sReaderSupport.Close();

                // The status template names the buyer with @BuyerName rather than [Name]. It also
                // fills @NewStatus on top of the new-order placeholders.
                MailBody = MailBody.Replace("@BuyerName", name);
                MailBody = MailBody.Replace("@Amount", Amount.ToString());
                MailBody = MailBody.Replace("@NewStatus", NewStatus);
                MailBody = MailBody.Replace("@PickUp", pickuptime);
                MailBody = MailBody.Replace("[Link]", RedirectLink);
                MailBody = MailBody.Replace("@OrderItems", GenerateOrderItemsList(orderID));

                String[] ToEmails = { email, "order@orders.example" };
                Models.Email.AsyncSendMassEmail(ToEmails, "order@orders.example", "Allano Order Status Change " + "", MailBody, true);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return isSent;
        }
        /// <summary>
        /// Builds an unread notice of type 2 in group 1, dated with the server's local time. It
        /// returns the nullable id passed back by InsertNotification.
        /// </summary>
        public Int32? NewOrderNotification(User Seller , User Buyer , Order Order)
        {
            Notification objN = new Notification();
            objN.notificationTypeID = 2;
            objN.groupID = 1;
            objN.isRead = false;
            objN.noticeDate = DateTime.Now;
            // Buyer and Seller are dereferenced here, so neither may be null.
            objN.senderID = Buyer.profileID;
            objN.receiverID = Seller.profileID;
            objN.notice = "A new order has been placed with order Number : "+Order.orderNumber; 

            return new NotificationFacade().InsertNotification(objN , Models.Utilities.getConnectionString());
        }
    }
}
