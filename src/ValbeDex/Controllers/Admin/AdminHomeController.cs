/*
 * Serves the admin dashboard. Index renders the page only for a logged-in session user.
 * GetAdminDashboardData fetches dashboard figures from ServiceLink.Dashboard for that user's
 * profileID and returns them as retVal.
 */
using Entity;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ValbeDex.Controllers.Admin
{
    public class AdminHomeController : Controller
    {
        // GET: /AdminHome
        public ActionResult Index()
        {
            User userInfo = new User();
            if (Session["UserInfo"] != null)
            {
                userInfo = (User)Session["UserInfo"];
            }
            else
            {
                return RedirectToAction("Index", "Home"); //Authorize
            }
            ViewBag.name = userInfo.username;
            ViewBag.photo = userInfo.profilePhoto;
            ViewBag.userInfo = userInfo;
            return View("Index");
        }

        [HttpPost]
        public async Task<JsonResult> GetAdminDashboardData()
        {
            // Stays 0 when no session user exists, and 0 is still sent to the service.
            int adminID = 0;
            
            if (Session["UserInfo"] != null)
            {
                User userInfo = (User)Session["UserInfo"];
                adminID = userInfo.profileID;
            }

            AdminDashboard result = new AdminDashboard();
            try
            {
                // If the service throws, the error is dropped and an empty AdminDashboard is
                // returned.
                result = await ServiceLink.Dashboard.GetAdminDashboardData(adminID);
            }
            catch (System.Exception)
            {
            }
            var jsonResult = Json(new { retVal = result });
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }
    }
}
