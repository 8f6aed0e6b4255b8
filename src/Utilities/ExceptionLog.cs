using System;
using System.IO;
using System.Web.Hosting;

namespace Utilities.ExceptionHandler
{
    public static class ExceptionLog
    {
        /// <summary>Appends the exception to App_Data/errors.log of the site (or to standard error outside it).</summary>
        public static void SaveLog(Exception ex)
        {
            string text = DateTime.Now.ToString("s") + " " + ex + Environment.NewLine;
            string folder = HostingEnvironment.MapPath("~/App_Data");
            if (folder == null)
                Console.Error.Write(text);
            else
                File.AppendAllText(Path.Combine(folder, "errors.log"), text);
        }
    }
}
