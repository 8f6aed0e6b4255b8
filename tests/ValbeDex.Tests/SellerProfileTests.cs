/*
 * Drives the seller side of the site end to end over HTTP through the shared SiteFixture. It
 * covers the move from joining to registration and the workspace, saving and editing the profile,
 * picture uploads, featured-seller requests and notifications. Each test makes its own sellers
 * through Join or Registered, so no test depends on another. They share the fixture's site and
 * database, so every name, email and title carries a fresh Tag to keep rows apart. Results are
 * checked three ways: in page bodies, in rows read back with site.Sql, and in files written under
 * the site's uploads folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ValbeDex.Tests
{
    /// <summary>Seller home, registration and profile, uploads, featured requests and notifications, through the site.</summary>
    [Collection("Site")]
    public class SellerProfileTests
    {
        /// <summary>
        /// The running site shared by every test in the "Site" collection; it hands out browsers,
        /// runs SQL and exposes sent mail and the site path.
        /// </summary>
        readonly SiteFixture site;

        public SellerProfileTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// The picture bytes the upload tests send as a PNG. The tests only rely on it being a
        /// valid image the site can save and thumbnail.
        /// </summary>
        static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAACgAAAAeCAIAAADRv8uKAAAAK0lEQVR42u3NMQ0AAAgDsHnCvwNETQYcTfo3OzkRsVgsFovFYrFYLBb/jQtPfquNQqGHEQAAAABJRU5ErkJggg==");

        /// <summary>
        /// The first ten hex digits of a new Guid. Each call gives a value that the other tests'
        /// data is not expected to share.
        /// </summary>
        static string Tag() => Guid.NewGuid().ToString("N").Substring(0, 10);

        /// <summary>
        /// One test seller: its own browser (and so its own session), its profile id, its login
        /// email and the tag used in its names.
        /// </summary>
        class Seller { public Browser Browser; public int Id; public string Email, Tag; }

        /// <summary>A new seller, joined and signed in through the Home forms.</summary>
        Seller Join()
        {
            // A fresh browser per seller keeps each seller's session separate from the fixture's
            // other browsers.
            var s = new Seller { Browser = site.Browser(), Tag = Tag() };
            s.Email = "chef" + s.Tag + "@sellers.example";
            // The join response body is the new profile id as plain text. The login that follows
            // must echo the same id, which confirms the session belongs to this seller.
            s.Id = int.Parse(s.Browser.Join(s.Email, "chef" + s.Tag, "Pass@123", true).Body);
            Assert.Equal(s.Id.ToString(), s.Browser.ClientLogin(s.Email, "Pass@123").Body);
            return s;
        }

        /// <summary>
        /// Posts the registration form as the page would send it. The repeated User.isSeller pair
        /// is how a ticked checkbox and its hidden false field arrive. The two FoodCategory values
        /// are later stored as "1,3". The phone number takes the first four characters of the tag.
        /// </summary>
        Page SavePersonalInfo(Seller s, string firstName) =>
            s.Browser.Ajax("/Seller/SaveSellerPersonalInfo", ("profileID", s.Id.ToString()), ("isEditProfile", "false"), ("address.addressID", "0"),
                ("User.isSeller", "true"), ("User.isSeller", "false"), ("User.titleID", "2"), ("User.firstName", firstName), ("User.username", "chef" + s.Tag),
                ("User.email", s.Email), ("User.phoneNumber", "0300" + s.Tag.Substring(0, 4)), ("displayTitle", "Kitchen " + s.Tag),
                ("FoodCategory", "1"), ("FoodCategory", "3"), ("address.address", "12 Lane " + s.Tag), ("address.addressTypeID", "3"),
                ("address.countryID", "2"), ("address.cityID", "3"));

        /// <summary>A seller that has finished registering and opened its workspace (which fills the session the seller pages read).</summary>
        Seller Registered()
        {
            var s = Join();
            Assert.Equal("true", SavePersonalInfo(s, "Amna").Body);
            Assert.Equal(200, s.Browser.Get("/Seller").Status);
            return s;
        }

        /// <summary>A notice to the seller as Home/AddOrderNotice sends it, dated in 2099 so it is the newest.</summary>
        void Notice(Seller s, string title, int minute) =>
            Assert.Contains("\"1\"", site.Browser().Ajax("/Home/AddOrderNotice", ("title", title), ("notice", "Notice " + title), ("senderID", "1"),
                ("receiverID", s.Id.ToString()), ("noticeDateTicks", new DateTime(2099, 1, 1).AddMinutes(minute).Ticks.ToString()), ("isSeller", "true")).Body);

        /// <summary>A DataTables request as the pages' grids make it, filtered to the seller's profile.</summary>
        static string Grid(Seller s, string url, string[] fields, int sortColumn, int start, int length, string search, string dir)
        {
            // Builds the form that DataTables posts: paging (start, length), the search text, one
            // sort column by index with its direction, and the profile id. A columns[i][data]
            // entry is added for each field, so sortColumn picks a field by position.
            var data = new[] { ("draw", "1"), ("start", start.ToString()), ("length", length.ToString()), ("search[value]", search),
                ("order[0][column]", sortColumn.ToString()), ("order[0][dir]", dir), ("profileID", s.Id.ToString()) }
                .Concat(fields.Select((f, i) => ("columns[" + i + "][data]", f))).ToArray();
            return s.Browser.Ajax(url, data).Body;
        }

        /// <summary>
        /// Sorts on column 0, which is featureRequestID, so "asc" returns requests in id order.
        /// </summary>
        static string Features(Seller s, int start, int length, string search, string dir) =>
            Grid(s, "/Seller/GetFeatureRequest", new[] { "featureRequestID", "startDate", "endDate", "note", "amount", "status", "payed" }, 0, start, length, search, dir);

        /// <summary>
        /// Sorts on column 2, which is displayTitle.
        /// </summary>
        static string Notices(Seller s, int start, int length, string search, string dir) =>
            Grid(s, "/Seller/GetNotifications", new[] { "notificationID", "noticeDate", "displayTitle", "notice", "isRead" }, 2, start, length, search, dir);

        /// <summary>
        /// Takes every value of a JSON field by pattern, without parsing. The value may be quoted
        /// or bare and stops at a quote, comma or closing brace. For example, "note":"Eid x" gives
        /// Eid x and "featureRequestID":12, gives 12. A value holding a comma would be cut short.
        /// </summary>
        static string[] Values(string json, string field) =>
            Regex.Matches(json, "\"" + field + "\":\"?([^\",}]*)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();

        /// <summary>
        /// Reads the DataTables recordsFiltered count, which counts matches before paging.
        /// </summary>
        static int Filtered(string json) => int.Parse(Regex.Match(json, "\"recordsFiltered\":(\\d+)").Groups[1].Value);

        [Fact]
        public void SellerHomeSendsNewSellerToRegistrationThenShowsWorkspaceAndDashboard()
        {
            // A seller that has only joined has no finished registration, so home must redirect to
            // its own registration page with the email already filled in.
            var s = Join();
            var home = s.Browser.Get("/Seller");
            Assert.Equal(302, home.Status);
            Assert.EndsWith("/Seller/Registration/" + s.Id, home.Location);
            var registration = s.Browser.Get(home.Location);
            Assert.Equal(200, registration.Status);
            Assert.Contains("Seller registration", registration.Body);
            Assert.Contains("value=\"" + s.Email + "\"", registration.Body);

            // Once the personal info is saved, the same home request returns the workspace, which
            // links to the seller's public chef page.
            Assert.Equal("true", SavePersonalInfo(s, "Amna").Body);
            home = s.Browser.Get("/Seller");
            Assert.Equal(200, home.Status);
            Assert.Contains("My account", home.Body);
            Assert.Contains("/Home/ChefDetail/" + s.Id, home.Body);

            // A meal and a notice are added first, so the dashboard feeds have something to show.
            // The deals feed is expected to be an empty array because no deal was made.
            Assert.Contains("\"1\"", s.Browser.Ajax("/Seller/AddNewMeal", ("profileID", s.Id.ToString()), ("title", "Karahi " + s.Tag),
                ("price", "25"), ("category", "1"), ("mealTypeID", "2"), ("isActive", "true")).Body);
            Notice(s, "Dash " + s.Tag, 1);
            Assert.Contains("Dashboard", s.Browser.Get("/Seller/Dashboard").Body);
            Assert.Contains("Karahi " + s.Tag, s.Browser.Ajax("/Seller/GetDashboardMeals").Body);
            Assert.Contains("\"value\":[]", s.Browser.Ajax("/Seller/GetDashboardDeals").Body);
            Assert.Contains("Dash " + s.Tag, s.Browser.Ajax("/Seller/GetSellerDashboardNotice").Body);
        }

        [Fact]
        public void SellerHomeSignedOutAndRegisterAgainBranches()
        {
            // Signed out, each seller entry point fails in its own way: a redirect to the root, a
            // 401, or an error payload in the Ajax body.
            var guest = site.Browser();
            Assert.Equal("/", guest.Get("/Seller").Location);
            Assert.Equal(401, guest.Get("/Seller/Dashboard").Status);
            Assert.Contains("error session", guest.Ajax("/Seller/GetDashboardMeals").Body);
            Assert.Contains("\"value\":\"error\"", guest.Ajax("/Seller/GetDashboardDeals").Body);

            var s = Registered();
            // Another session cannot open a real seller's registration page, even with a valid id.
            Assert.Equal("/", guest.Get("/Seller/Registration/" + s.Id).Location);
            Assert.Equal("/", guest.Get("/Seller").Location);
            // A seller that has finished registering is sent back to home instead of seeing the
            // form again.
            var again = s.Browser.Get("/Seller/Registration/" + s.Id);
            Assert.Equal(302, again.Status);
            Assert.Equal("/Seller", again.Location);

            // An administrator asks the seller to register again (6): home sends it to the registration page, which shows (no loop).
            var admin = site.Browser();
            admin.SignInAdmin();
            // site.Sql returns the query result as text; here that is the seller row's id, which
            // the admin action needs alongside the profile id.
            string sellerID = site.Sql("select sellerID from Seller where profileID = " + s.Id);
            Assert.Contains("\"1\"", admin.Ajax("/AdminSeller/ChangeRegistrationStatus", ("id", sellerID), ("pID", s.Id.ToString()), ("statusID", "6")).Body);
            Assert.EndsWith("/Seller/Registration/" + s.Id, s.Browser.Get("/Seller").Location);
            var page = s.Browser.Get("/Seller/Registration/" + s.Id);
            Assert.Equal(200, page.Status);
            Assert.Contains("name=\"profile.firstName\" value=\"Amna\"", page.Body);
            // Saving the info again moves the registration status back to 2, after which home
            // opens normally.
            Assert.Contains("\"1\"", s.Browser.Ajax("/Seller/SaveSellerInfo", ("profileID", s.Id.ToString()), ("isEditProfile", "false"),
                ("profile.firstName", "Amna"), ("profile.email", s.Email)).Body);
            Assert.Equal("2", site.Sql("select registrationStatusID from Seller where profileID = " + s.Id));
            Assert.Equal(200, s.Browser.Get("/Seller").Status);
        }

        [Fact]
        public void RegistrationStoresPersonalInfoAndMailsTheSeller()
        {
            var s = Join();
            // The standalone personal-info form must post to the same save action that
            // SavePersonalInfo calls.
            var form = s.Browser.Get("/Seller/PersonalInfoForRegistration/" + s.Id);
            Assert.Equal(200, form.Status);
            Assert.Contains("action=\"/Seller/SaveSellerPersonalInfo\"", form.Body);
            Assert.Contains("value=\"" + s.Email + "\"", form.Body);

            Assert.Equal("true", SavePersonalInfo(s, "Zara").Body);
            // Multi-column results come back joined by "|", and booleans as 1. Together these
            // three rows show that Profile, Seller and UserAddress were all written.
            Assert.Equal("Zara|2|1", site.Sql("select firstName, titleID, isSeller from Profile where profileID = " + s.Id));
            Assert.Equal("Kitchen " + s.Tag + "|1,3|1", site.Sql("select displayTitle, FoodCategory, isActive from Seller where profileID = " + s.Id));
            Assert.Equal("12 Lane " + s.Tag + "|3|2", site.Sql("select address, cityID, countryID from UserAddress where profileID = " + s.Id));
            // Assert.Single requires exactly one mail to the seller after registering.
            var mail = Assert.Single(site.MailsTo(s.Email));
            Assert.Contains("Seller Registeration Application", mail);
            Assert.Contains("Dear Zara", mail);
            Assert.Contains("\"firstName\":\"Zara\"", s.Browser.Ajax("/Seller/GetSellerPersonalInfo", ("id", s.Id.ToString())).Body);
        }

        [Fact]
        public void RegistrationStepsAndProfileEditKeepWhatWasSaved()
        {
            var s = Registered();
            string id = s.Id.ToString();
            // offerDelivery is sent as a true/false pair like a ticked checkbox, and is read back
            // as true. The work-info save sends the seller a second mail.
            Assert.Contains("\"1\"", s.Browser.Ajax("/Seller/SaveSellerWorkInfo", ("profileID", id), ("isEditProfile", "false"), ("profile.email", s.Email),
                ("profile.username", "chef" + s.Tag), ("displayTitle", "Grill " + s.Tag), ("deliveryRange", "5km"), ("offerDelivery", "true"), ("offerDelivery", "false"),
                ("deliveryTime", "45")).Body);
            string work = s.Browser.Ajax("/Seller/GetSellerWorkInfo", ("id", id)).Body;
            Assert.Contains("\"displayTitle\":\"Grill " + s.Tag, work);
            Assert.Contains("\"deliveryTime\":45", work);
            Assert.Contains("\"offerDelivery\":true", work);
            Assert.Equal(2, site.MailsTo(s.Email).Count);

            Assert.Contains("\"1\"", s.Browser.Ajax("/Seller/SaveSellerAccInfo", ("profileID", id), ("isReg", "true"), ("bankName", "HBL"),
                ("accountTitle", "Amna"), ("accountNumber", "PK" + s.Tag)).Body);
            Assert.Contains("\"accountNumber\":\"PK" + s.Tag, s.Browser.Ajax("/Seller/GetSellerAccInfo", ("id", id)).Body);
            // A plain post rather than the Ajax helper, in edit mode with only the last name; the
            // full name read back joins the saved first name with it.
            Assert.Contains("\"1\"", s.Browser.Post("/Seller/SaveSellerInfo", ("profileID", id), ("isEditProfile", "true"), ("profile.lastName", "Malik")).Body);
            Assert.Contains("\"fullName\":\"Amna Malik\"", s.Browser.Ajax("/Seller/GetSellerPersonalInfo", ("id", id)).Body);
            // A second seller posts with the first seller's profile id and address id. The rows
            // read back afterwards must still hold the first seller's name and address.
            var other = Join();
            Assert.Equal("true", SavePersonalInfo(new Seller { Browser = other.Browser, Id = s.Id, Email = other.Email, Tag = other.Tag }, "Eve").Body);
            Assert.Equal("true", other.Browser.Ajax("/Seller/SaveSellerPersonalInfo", ("isEditProfile", "true"), ("User.firstName", "Eve"),
                ("address.addressID", site.Sql("select max(addressID) from UserAddress where profileID = " + id)), ("address.address", "Elsewhere")).Body);
            Assert.Equal("Amna|12 Lane " + s.Tag, site.Sql("select firstName, address from Profile p join UserAddress a on a.profileID = p.profileID where p.profileID = " + id));
            // The second seller's home still links its own chef page, so its session was not
            // switched to the other id.
            Assert.Contains("ChefDetail/" + other.Id, other.Browser.Get("/Seller").Body);
            // Bank details posted with the first seller's id end up on the second seller's row.
            // The first seller keeps HBL and the second gets Eve, ordered by profile id.
            Assert.Contains("\"1\"", other.Browser.Ajax("/Seller/SaveSellerAccInfo", ("profileID", id), ("isReg", "true"), ("bankName", "Eve")).Body);
            Assert.Equal("HBL|Eve", site.Sql("select group_concat(bankName, '|') from (select bankName from Seller where profileID in (" + id + ", " + other.Id + ") order by profileID)"));

            // The edit page must render in edit mode with the display title saved earlier by the
            // work-info step.
            var edit = s.Browser.Get("/Seller/EditProfile");
            Assert.Equal(200, edit.Status);
            Assert.Contains("name=\"isEditProfile\" value=\"true\"", edit.Body);
            Assert.Contains("value=\"Grill " + s.Tag + "\"", edit.Body);
            // An edit-mode save changes the username, the display title and the newest address.
            // The mail count stays at 2, so edits send no further mail.
            Assert.Equal("true", s.Browser.Ajax("/Seller/SaveSellerPersonalInfo", ("profileID", id), ("isEditProfile", "true"),
                ("address.addressID", site.Sql("select max(addressID) from UserAddress where profileID = " + id)), ("User.isSeller", "true"),
                ("User.firstName", "Amna"), ("User.username", "amna" + s.Tag), ("User.email", s.Email), ("displayTitle", "Bakes " + s.Tag),
                ("address.address", "14 Lane " + s.Tag)).Body);
            Assert.Equal("amna" + s.Tag + "|Bakes " + s.Tag, site.Sql("select p.username, s.displayTitle from Profile p join Seller s on s.profileID = p.profileID where p.profileID = " + id));
            Assert.Equal("14 Lane " + s.Tag, site.Sql("select address from UserAddress where profileID = " + id + " order by addressID desc limit 1"));
            Assert.Equal(2, site.MailsTo(s.Email).Count);
            Assert.Contains("value=\"amna" + s.Tag + "\"", s.Browser.Get("/Seller/EditProfile").Body);
        }

        [Fact]
        public void ProfilePagesRefuseMissingOrWrongIds()
        {
            // Bad ids are rejected in three ways. Id 0 redirects to the root, a non-numeric id
            // fails model binding with 400, and an unknown numeric id returns an empty object with
            // a zero id.
            var guest = site.Browser();
            Assert.Equal(401, guest.Get("/Seller/EditProfile").Status);
            var zero = guest.Get("/Seller/PersonalInfoForRegistration/0");
            Assert.Equal(302, zero.Status);
            Assert.Equal("/", zero.Location);
            Assert.Equal(400, guest.Get("/Seller/PersonalInfoForRegistration/abc").Status);
            Assert.Contains("\"profileID\":0", guest.Ajax("/Seller/GetSellerPersonalInfo", ("id", "987654321")).Body);
            Assert.Contains("\"sellerID\":0", guest.Ajax("/Seller/GetSellerWorkInfo", ("id", "987654321")).Body);
            var s = Join();
            Assert.Equal("/", guest.Get("/Seller/PersonalInfoForRegistration/" + s.Id).Location);
            // A signed-out caller who knows a real seller's id must not get back any of that
            // seller's data, tested by the absence of its email.
            foreach (var action in new[] { "GetSellerPersonalInfo", "GetSellerWorkInfo", "GetSellerAccInfo" })
                Assert.DoesNotContain(s.Email, guest.Ajax("/Seller/" + action, ("id", s.Id.ToString())).Body);
        }

        [Fact]
        public void UploadsStoreFileAndThumbnails()
        {
            var s = Registered();
            // The seller's FolderID names the subfolder used for deal pictures and is posted with
            // every upload.
            string folder = site.Sql("select FolderID from Seller where profileID = " + s.Id);
            // Each upload action, with the folder under uploads it writes to and the thumbnail
            // subfolders it must create there.
            var uploads = new (string action, string dir, string[] thumbs)[]
            {
                ("UploadProfilePic", "ProfilePictures", new[] { "thumb-70", "thumb-200" }),
                ("UploadCNICFrontPic", "CNICFrontPic", new[] { "thumb-70", "thumb-200" }),
                ("UploadCNICBackPic", "CNICBackPic", new[] { "thumb-70", "thumb-200" }),
                ("UploadLogoPic", "Logo", new[] { "thumb-70", "thumb-200" }),
                ("UploadLogo", "banners", new[] { "thumb-32" }),
                ("UploadBanner", "Banners", new[] { "thumb-600" }),
                ("WeeklyPackageImage", "Package", new[] { "thumb-70", "thumb-200" }),
                ("UploadDealPic", "Deal/" + folder, new[] { "thumb-60", "thumb-200" }),
                ("SaveDealPhoto", "Deal", new[] { "thumb-60", "thumb-200" }),
            };
            foreach (var u in uploads)
            {
                string file = "pic" + Tag() + ".png";
                // SaveDealPhoto reads its file from a form field named fileData; all the others
                // read it from file.
                var page = s.Browser.Upload("/Seller/" + u.action, u.action == "SaveDealPhoto" ? "fileData" : "file", file, Png,
                    ("FolderID", folder), ("profileID", s.Id.ToString()));
                // The body is the stored file name as a JSON string, which ends with the uploaded
                // name; the quotes are trimmed before building paths.
                string name = page.Body.Trim('"');
                Assert.EndsWith(file, name);
                string dir = Path.Combine(site.SitePath, "uploads", u.dir);
                Assert.True(File.Exists(Path.Combine(dir, name)), u.action);
                foreach (var thumb in u.thumbs)
                    Assert.True(File.Exists(Path.Combine(dir, thumb, name)), u.action + " " + thumb);
                // Checks that the 70 thumbnail is really resized to 70 pixels wide, not just
                // copied.
                if (u.action == "UploadProfilePic")
                    Assert.Equal(70, PngWidth(Path.Combine(dir, "thumb-70", name)));
                if (u.action == "UploadLogo")
                    Assert.Equal(name, site.Sql("select logo from Seller where profileID = " + s.Id));
            }
            // A FolderID with a parent segment must not create a folder directly under uploads. It
            // must create a folder inside the action's own area instead.
            foreach (var (action, dir) in new[] { ("UploadMealGallery", "Product"), ("UploadDealPic", "Deal") })
            {
                Assert.Equal(200, s.Browser.Upload("/Seller/" + action, "files", "up.png", Png, ("FolderID", "../Up" + s.Tag)).Status);
                Assert.False(Directory.Exists(Path.Combine(site.SitePath, "uploads", "Up" + s.Tag)), action);
                Assert.True(Directory.Exists(Path.Combine(site.SitePath, "uploads", dir, "Up" + s.Tag)), action);
                // The Replace turns UploadDealPic into UploadDealGallery; UploadMealGallery is
                // unchanged. A signed-out upload to either must be refused with 401.
                Assert.Equal(401, site.Browser().Upload("/Seller/" + action.Replace("DealPic", "DealGallery"), "files", "g.png", Png, ("SellerID", s.Id.ToString())).Status);
            }
        }

        /// <summary>
        /// Reads the image width from the PNG header. The width is the big-endian 32-bit value at
        /// bytes 16 to 19, after the 8-byte signature and the IHDR chunk's length and type.
        /// </summary>
        static int PngWidth(string path)
        {
            var b = File.ReadAllBytes(path);
            return (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
        }

        [Fact]
        public void UploadsRefuseOtherFileTypes()
        {
            var s = Registered();
            var text = System.Text.Encoding.ASCII.GetBytes("not a picture");
            // The same actions as the upload test, each now sent text under a .txt name.
            foreach (var action in new[] { "UploadProfilePic", "UploadCNICFrontPic", "UploadCNICBackPic", "UploadLogoPic", "UploadLogo", "UploadBanner",
                "WeeklyPackageImage", "UploadDealPic", "SaveDealPhoto" })
            {
                string file = "notes" + Tag() + ".txt";
                var page = s.Browser.Upload("/Seller/" + action, action == "SaveDealPhoto" ? "fileData" : "file", file, text, ("profileID", s.Id.ToString()));
                // A refused file gives an empty body or an empty JSON string, and no file with
                // that name may appear anywhere under uploads.
                Assert.True(page.Body == "\"\"" || page.Body == "", action + ": " + page.Body);
                Assert.Empty(Directory.GetFiles(Path.Combine(site.SitePath, "uploads"), "*" + file, SearchOption.AllDirectories));
            }
            // A different seller uploads a logo with this seller's profile id, and this seller's
            // logo column must stay empty.
            Join().Browser.Upload("/Seller/UploadLogo", "file", "b.png", Png, ("profileID", s.Id.ToString()));
            Assert.Equal("", site.Sql("select ifnull(logo, '') from Seller where profileID = " + s.Id));
            // A text body named .png, with no profile id, is rejected outright with 400.
            Assert.Equal(400, s.Browser.Upload("/Seller/UploadLogo", "file", "broken.png", text).Status);
            // .jpeg is on the profile picture's list, not on the logo's.
            Assert.EndsWith("a.jpeg\"", s.Browser.Upload("/Seller/UploadProfilePic", "file", "a.jpeg", Png).Body);
            Assert.Equal("\"\"", s.Browser.Upload("/Seller/UploadLogo", "file", "a.jpeg", Png, ("profileID", s.Id.ToString())).Body);
        }

        /// <summary>
        /// The request runs from the given January 2030 day to seven days later, sent as ticks. Day
        /// must stay at 24 or below for day + 7 to be a valid date; the tests use 1 to 3.
        /// </summary>
        Page AddFeature(Seller s, string note, int day) =>
            s.Browser.Ajax("/Seller/AddFeatureRequest", ("profileID", s.Id.ToString()), ("startDate", new DateTime(2030, 1, day).Ticks.ToString()),
                ("endDate", new DateTime(2030, 1, day + 7).Ticks.ToString()), ("note", note), ("amount", "150.5"));

        [Fact]
        public void FeaturedRequestIsAddedListedAndItsStatusChanged()
        {
            var s = Registered();
            var page = s.Browser.Get("/Seller/FeaturedUser");
            Assert.Contains("Be a featured seller", page.Body);
            Assert.Contains("data-url=\"/Seller/GetFeatureRequest\"", page.Body);
            Assert.Contains("name=\"profileID\" value=\"" + s.Id + "\"", page.Body);

            // The new request must list as Requested, with its start date serialised as an ISO
            // date. Single also checks it is the seller's only request.
            Assert.Contains("\"1\"", AddFeature(s, "Eid " + s.Tag, 1).Body);
            string grid = Features(s, 0, 10, "", "asc");
            Assert.Contains("\"note\":\"Eid " + s.Tag + "\"", grid);
            Assert.Contains("\"status\":\"Requested\"", grid);
            Assert.Contains("\"startDate\":\"2030-01-01T00:00:00\"", grid);
            string requestID = Values(grid, "featureRequestID").Single();

            // Status 3 must show as Rejected, and the payed flag saved with it must read back as
            // true.
            Assert.Contains("\"1\"", s.Browser.Ajax("/Seller/ChangeFeatureReqStatus", ("statusID", "3"), ("requestID", requestID), ("payed", "true")).Body);
            grid = Features(s, 0, 10, "", "asc");
            Assert.Contains("\"status\":\"Rejected\"", grid);
            Assert.Contains("\"payed\":true", grid);
        }

        [Fact]
        public void FeaturedGridPagesSortsSearchesOwnRequestsOnly()
        {
            var s = Registered();
            var other = Registered();
            for (int i = 1; i <= 3; i++)
                AddFeature(s, "Req" + i + " " + s.Tag, i);
            AddFeature(other, "Other " + other.Tag, 1);
            // The other seller posts this seller's profile id but sees only its own one request.
            // The grid filters by the signed-in session, not the posted id.
            Assert.Equal(1, Filtered(Features(new Seller { Browser = other.Browser, Id = s.Id }, 0, 10, "", "asc")));

            string all = Features(s, 0, 10, "", "asc");
            Assert.Equal(3, Filtered(all));
            Assert.DoesNotContain(other.Tag, all);
            var ids = Values(all, "featureRequestID").Select(int.Parse).ToArray();
            // Sorting on column 0 ascending must give request ids in rising order.
            Assert.Equal(ids.OrderBy(x => x), ids);

            // A descending page of two starts at the newest id; the page starting at 2 holds only
            // the oldest. recordsFiltered stays at 3 on every page.
            string desc = Features(s, 0, 2, "", "desc");
            Assert.Equal(3, Filtered(desc));
            Assert.Equal(new[] { ids[2], ids[1] }, Values(desc, "featureRequestID").Select(int.Parse));
            string second = Features(s, 2, 2, "", "desc");
            Assert.Equal(new[] { ids[0] }, Values(second, "featureRequestID").Select(int.Parse));

            string found = Features(s, 0, 10, "Req2", "asc");
            Assert.Equal(1, Filtered(found));
            Assert.Contains("Req2 " + s.Tag, found);

            // An unknown request id gives "0", and a signed-out browser is sent to the root from
            // the featured page.
            Assert.Contains("\"0\"", s.Browser.Ajax("/Seller/ChangeFeatureReqStatus", ("statusID", "2"), ("requestID", "987654321"), ("payed", "false")).Body);
            Assert.Equal("/", site.Browser().Get("/Seller/FeaturedUser").Location);
        }

        [Fact]
        public void NotificationsArePagedListedAndMarkedRead()
        {
            var s = Registered();
            // Minutes 1 to 25 make N25 the newest; the zero-padded numbers keep the titles the
            // same length.
            for (int i = 1; i <= 25; i++)
                Notice(s, "N" + i.ToString("00") + " " + s.Tag, i);

            var first = s.Browser.Get("/Seller/Notifications");
            Assert.Equal(200, first.Status);
            // With 25 notices, page one holds the 15 newest (N25 to N11) and links only to page 2.
            // Page two then holds the remaining 10 (N10 to N01).
            Assert.Equal(15, Regex.Matches(first.Body, "<td>N\\d\\d " + s.Tag + "</td>").Count);
            Assert.Contains("<td>N25 " + s.Tag + "</td>", first.Body);
            Assert.Contains("?pageIndex=2", first.Body);
            Assert.DoesNotContain("?pageIndex=3", first.Body);
            var second = s.Browser.Get("/Seller/Notifications?pageIndex=2");
            Assert.Equal(10, Regex.Matches(second.Body, "<td>N\\d\\d " + s.Tag + "</td>").Count);
            Assert.Contains("<td>N10 " + s.Tag + "</td>", second.Body);
            Assert.Contains("<td>N01 " + s.Tag + "</td>", second.Body);
            Assert.DoesNotContain("<td>N11 " + s.Tag + "</td>", second.Body);

            var top = s.Browser.Get("/Seller/GetTopNotifications").Body;
            // The top feed returns the five newest titles, newest first.
            Assert.Equal(new[] { 25, 24, 23, 22, 21 }.Select(i => "N" + i + " " + s.Tag), Values(top, "title"));

            // Page two's hidden field lists the ids shown on it. Marking those read must set all
            // ten of N01 to N10 and leave N11, which was on page one, unread.
            string ids = Regex.Match(second.Body, "name=\"NotificationsIDs\" value=\"([^\"]*)\"").Groups[1].Value;
            Assert.Equal("true", s.Browser.Ajax("/Seller/UpdateNotificationsStatus", ("NotificationsIDs", ids)).Body);
            Assert.Equal("1|1", site.Sql("select min(isRead), count(*) = 10 from Notification where receiverID = " + s.Id + " and title between 'N01 " + s.Tag + "' and 'N10 " + s.Tag + "'"));
            Assert.Equal("0", site.Sql("select max(isRead) from Notification where receiverID = " + s.Id + " and title = 'N11 " + s.Tag + "'"));
            Assert.Contains("data-url=\"/Seller/GetNotifications\"", s.Browser.Get("/Seller/Notification").Body);
        }

        [Fact]
        public void NotificationGridSearchesSortsPagesAndRefusesSignedOut()
        {
            var s = Registered();
            for (int i = 1; i <= 4; i++)
                Notice(s, "G" + i + " " + s.Tag, i);

            // Searching by the tag matches all four notices. Ascending on displayTitle, the first
            // page of three is G1 to G3.
            string asc = Notices(s, 0, 3, s.Tag, "asc");
            Assert.Equal(4, Filtered(asc));
            Assert.Equal(new[] { "G1", "G2", "G3" }.Select(t => t + " " + s.Tag), Values(asc, "displayTitle"));
            // Descending, the page starting at 3 holds only the last title in that order, G1.
            string desc = Notices(s, 3, 3, s.Tag, "desc");
            Assert.Equal(new[] { "G1 " + s.Tag }, Values(desc, "displayTitle"));
            string one = Notices(s, 0, 10, "G3 " + s.Tag, "asc");
            Assert.Equal(1, Filtered(one));

            var guest = site.Browser();
            Assert.Equal(401, guest.Get("/Seller/Notifications").Status);
            Assert.Equal(401, guest.Get("/Seller/GetTopNotifications").Status);
            // Non-numeric notification ids fail binding with 400, even for a signed-in seller.
            Assert.Equal(400, s.Browser.Ajax("/Seller/UpdateNotificationsStatus", ("NotificationsIDs", "first,second")).Status);
        }
    }
}
