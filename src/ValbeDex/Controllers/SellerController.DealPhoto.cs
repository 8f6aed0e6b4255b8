/*
 * Handles deal-image uploads. Each handler checks the file extension against a fixed list, saves
 * the file under ~/uploads/Deal/<folder>/ with a timestamp prefix and spaces removed, then writes
 * two square thumbnails into the thumb-60 and thumb-200 subfolders. SaveDealPhoto takes its folder
 * from session "SelFolderID" and returns the stored name as a plain string. UploadDealPic reduces
 * the posted folder to its last path segment, uses the first posted file and returns the name as
 * JSON. Both return an empty string when there is no file, the file is empty or the extension is
 * not allowed.
 */
using Entity;
using System;
using System.IO;
using System.Net.Http;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using ValbeDex.Helpers.Filters;
using Utilities;
using ServiceLink;

namespace ValbeDex.Controllers
{
    public partial class SellerController : BaseController
    {
        #region DealImage
        [HttpPost]
        [ValidateInput(false)]
        public string SaveDealPhoto(string FolderID, HttpPostedFileBase fileData)
        {
            string fileName = string.Empty;
            // The FolderID argument is discarded and replaced by the folder stored in session.
            FolderID = (string)Session["SelFolderID"];

            if (fileData != null)
            {
                if (fileData.ContentLength > 0)
                {
                    //GET FILE EXTENSION
                    var extension = Path.GetExtension(fileData.FileName).ToLower();
                    // The extension is lowercased before the comparison, so ".JPG" is accepted but
                    // ".jpeg" is not.
                    var allowedExtensions = new[] {
                                                ".jpg", ".gif", ".png", ".bmp"
                                            };

                    //CHECK WHETHER FILE IS VALID OR NOT
                    bool isFile = false;

                    foreach (string item in allowedExtensions)
                    {
                        if (extension == item)
                            isFile = true;
                    }

                    if (isFile == true)
                    {
                        // The prefix is a 17-digit timestamp down to milliseconds, which keeps
                        // repeated uploads of the same file name apart.
                        var prefix = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                        var name = prefix + Path.GetFileName(fileData.FileName);
                        // Spaces are stripped from the whole name, so "my pic.png" is stored as
                        // "<prefix>mypic.png", and that name is what the client receives.
                        fileName = name.Replace(" ", string.Empty);
                        var path = Path.Combine(Server.MapPath("~/uploads/Deal/" + FolderID + "/"), fileName);

                        // Directory.CreateDirectory also creates missing parent folders, so
                        // creating the thumb folders ensures the deal folder exists before SaveAs
                        // writes into it.
                        if (!Directory.Exists(Server.MapPath("~/uploads/Deal/" + FolderID + "/thumb-60/")))
                        {
                            Directory.CreateDirectory(Server.MapPath("~/uploads/Deal/" + FolderID + "/thumb-60/"));
                        }

                        if (!Directory.Exists(Server.MapPath("~/uploads/Deal/" + FolderID + "/thumb-200/")))
                        {
                            Directory.CreateDirectory(Server.MapPath("~/uploads/Deal/" + FolderID + "/thumb-200/"));
                        }

                        fileData.SaveAs(path);
                        // The thumbnails are generated from the saved original, so SaveAs must run
                        // first; the size argument is 80 for thumb-60 and 200 for thumb-200.
                        Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/Deal/" + FolderID + "/") + fileName, Server.MapPath("~/Uploads/Deal/" + FolderID + "/thumb-60/") + fileName, 80);
                        Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/Deal/" + FolderID + "/") + fileName, Server.MapPath("~/Uploads/Deal/" + FolderID + "/thumb-200/") + fileName, 200);
                    }

                    // An empty name is returned when the extension was rejected, since fileName is
                    // only set inside the accepted branch.
                    return fileName;
                }
            }
            return fileName;
        }

        [HttpPost]
        [ValidateInput(false)]
        public ActionResult UploadDealPic(string FolderID)
        {
            string fileName = string.Empty;
            // GetFullPath resolves ".." segments and GetFileName keeps only the last segment, so
            // "a/../b" becomes "b" and "x/y" becomes "y"; an empty FolderID yields an empty folder
            // name.
            FolderID = Path.GetFileName(Path.GetFullPath("/" + FolderID));

            if (Request.Files.Count > 0)
            {
                var file = Request.Files;
                // Only the first posted file is processed; any other files in the request are
                // ignored.
                HttpPostedFileBase dealPicture = file[0];
                if (dealPicture != null)
                {
                    if (dealPicture.ContentLength > 0)
                    {
                        //GET FILE EXTENSION
                        var extension = Path.GetExtension(dealPicture.FileName).ToLower();
                        var allowedExtensions = new[] {
                                                ".jpg", ".gif", ".png", ".bmp"
                                            };

                        //CHECK WHETHER FILE IS VALID OR NOT
                        bool isFile = false;

                        foreach (string item in allowedExtensions)
                        {
                            if (extension == item)
                                isFile = true;
                        }

                        if (isFile == true)
                        {
                            var prefix = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                            var name = prefix + Path.GetFileName(dealPicture.FileName);
                            fileName = name.Replace(" ", string.Empty);
                            var path = Path.Combine(Server.MapPath("~/uploads/Deal/" + FolderID + "/"), fileName);

                            if (!Directory.Exists(Server.MapPath("~/uploads/Deal/" + FolderID + "/thumb-60/")))
                            {
                                Directory.CreateDirectory(Server.MapPath("~/uploads/Deal/" + FolderID + "/thumb-60/"));
                            }

                            if (!Directory.Exists(Server.MapPath("~/uploads/Deal/" + FolderID + "/thumb-200/")))
                            {
                                Directory.CreateDirectory(Server.MapPath("~/uploads/Deal/" + FolderID + "/thumb-200/"));
                            }

                            dealPicture.SaveAs(path);
                            Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/Deal/" + FolderID + "/") + fileName, Server.MapPath("~/Uploads/Deal/" + FolderID + "/thumb-60/") + fileName, 80);
                            Utilitie.CreateSquareThumb(Server.MapPath("~/Uploads/Deal/" + FolderID + "/") + fileName, Server.MapPath("~/Uploads/Deal/" + FolderID + "/thumb-200/") + fileName, 200);
                        }

                        // The client receives the stored name as JSON, or an empty string when the
                        // extension was rejected.
                        return Json(fileName);
                    }
                }
                return Json(fileName);
            }
            else
                return Json(fileName);
        }

        #endregion
    }
}
