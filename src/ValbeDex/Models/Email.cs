/*
 * Sends site mail synchronously through SmtpClient. The three public methods differ only in
 * recipients and reply-to, and all hand off to Send. Send builds one MailMessage, copies the
 * delivery method and pickup folder from the smtp configuration section onto the client, and
 * reports the outcome as a bool instead of throwing. Failures are written through
 * ExceptionLog.SaveLog.
 */
using System.Configuration;
using System.Net.Configuration;
using System.Net.Mail;
using Utilities.ExceptionHandler;

namespace ValbeDex.Models
{
    /// <summary>Sends the site's mails through the SMTP settings of Web.config (system.net/mailSettings).</summary>
    public static class Email
    {
        public static bool AsyncSendEmail(string emailAccount, string sender, string subject, string body, bool isBodyHtml = true, int? WhichEmailType = null)
        {
            return Send(new[] { emailAccount }, sender, subject, body, isBodyHtml, null, null);
        }

        public static bool AsyncSendEmailWithAcc(string emailAccount, string sender, string subject, string body, bool isBodyHtml, string replyToEmail, string replyToName)
        {
            return Send(new[] { emailAccount }, sender, subject, body, isBodyHtml, replyToEmail, replyToName);
        }

        /// <summary>
        /// All addresses go into the To list of a single message, so each recipient sees the
        /// others.
        /// </summary>
        public static bool AsyncSendMassEmail(string[] emailAccounts, string sender, string subject, string body, bool isBodyHtml)
        {
            return Send(emailAccounts, sender, subject, body, isBodyHtml, null, null);
        }

        static bool Send(string[] to, string sender, string subject, string body, bool isBodyHtml, string replyToEmail, string replyToName)
        {
            try
            {
                using (var message = new MailMessage { From = new MailAddress(sender), Subject = subject, Body = body, IsBodyHtml = isBodyHtml })
                using (var client = new SmtpClient())
                {
                    // Mono's SmtpClient does not read the delivery method and pickup folder of Web.config itself.
                    var smtp = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
                    client.DeliveryMethod = smtp.DeliveryMethod;
                    client.PickupDirectoryLocation = smtp.SpecifiedPickupDirectory.PickupDirectoryLocation;
                    // Null or empty addresses are skipped. If none are left, client.Send throws,
                    // and the catch below turns that into false.
                    foreach (string address in to)
                        if (!string.IsNullOrEmpty(address))
                            message.To.Add(address);
                    if (!string.IsNullOrEmpty(replyToEmail))
                        message.ReplyToList.Add(new MailAddress(replyToEmail, replyToName));
                    client.Send(message);
                }
                return true;
            }
            catch (System.Exception ex)
            {
                // Any failure, including a malformed sender or recipient address, is logged and
                // returned as false, so callers must check the result.
                ExceptionLog.SaveLog(ex);
                return false;
            }
        }
    }

    public class Emailer
    {
    }
}
