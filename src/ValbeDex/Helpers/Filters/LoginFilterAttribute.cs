using System.Web;
using System.Web.Mvc;

namespace ValbeDex.Helpers.Filters
{/// <summary>
 /// LoginFilterAttribute is the Login Session Checking Action Filter 
 /// to add the attributed Action method behaviour 
 /// for Login Session Checking 
 /// This class extends Controller's ActionFilterAttribute,
 /// FilterAttribute and Attribute classes
 /// </summary>
    public class LoginFilterAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Takes Action Filter parameter
        /// gets HttpContextBase and Session info
        /// and check the Login session status 
        /// via UserInfo which is set to null on user's signout/logt off.
        /// 
        /// If user details are not found i.e. user is not logged-in 
        /// then set the filterContext.result to json with the referrer url for ajax requests,
        /// else redirect to the landing page.
        /// </summary>
        /// <param name="filterContext">ActionExecutingContext object</param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            HttpContextBase context = filterContext.HttpContext;

            /* Landing page used when the user is not logged in. */
            var landingPage = "~/Home";

            string url = HttpUtility.UrlEncode(context.Request.RawUrl);

            // Any request without a UserInfo entry in session counts as not logged in.
            if (context.Session["UserInfo"] == null)
            {
                if (context.Request.IsAjaxRequest())
                {
                    // For ajax calls the JSON carries the encoded referrer address instead of a
                    // redirect, which an ajax caller would not follow as a page change.
                    url = HttpUtility.UrlEncode(context.Request.UrlReferrer.AbsoluteUri);
                    // AllowGet is needed because JsonResult throws on GET requests by default.
                    filterContext.Result = new JsonResult
                    {
                        Data = new { UserInfo = url },
                        JsonRequestBehavior = JsonRequestBehavior.AllowGet
                    };
                }
                else
                {
                    if (!string.IsNullOrEmpty(url))
                        landingPage = "~/Home";

                    filterContext.Result = new RedirectResult(landingPage);
                }
            }
            // Setting Result before this call stops the action from running.
            base.OnActionExecuting(filterContext);
        }
    }
}
