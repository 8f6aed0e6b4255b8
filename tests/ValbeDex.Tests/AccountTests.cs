using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace ValbeDex.Tests
{
    /// <summary>Sign-up, sign-in, password recovery, social sign-in, buyer registration and profile, seller password.</summary>
    [Collection("Site")]
    public class AccountTests
    {
        // A 90 x 60 PNG.
        static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAFoAAAA8CAIAAABpZzoSAAAAYklEQVR42u3QQQ0AAAgEoMtkJsMay58lZCMBmS5OFOjQoUOHDh06dOjQoUOHDh06dOjQoQMdOnTo0KFDhw4dOnTo0KFDhw4dOnToQIcOHTp06NChQ4cOHTp06NChQ4cOHX8tQxTYdbV2WvwAAAAASUVORK5CYII=");

        readonly SiteFixture site;

        public AccountTests(SiteFixture site)
        {
            this.site = site;
        }

        static string NewEmail(string tag) => tag + "-" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@example.com";

        static Page Join(Browser b, string email, string password, bool isSeller = false, bool isFacebook = false, bool isGoogle = false) =>
            b.Ajax("/Home/JoinAllano", ("email", email), ("username", email.Split('@')[0]), ("password", password), ("isSeller", isSeller.ToString()),
                ("isFacebook", isFacebook.ToString()), ("isGoogle", isGoogle.ToString()), ("AppID", isFacebook || isGoogle ? "app-1" : ""));

        static int JoinId(Browser b, string email, string password, bool isSeller = false)
        {
            var page = Join(b, email, password, isSeller);
            Assert.Equal(200, page.Status);
            return int.Parse(page.Body);
        }

        static Page SignIn(Browser b, string email, string password, bool isFacebook = false, bool isGoogle = false, string appID = "app-1") =>
            b.Ajax("/Home/ClientLogin", ("email", email), ("password", password), ("isFacebook", isFacebook.ToString()), ("isGoogle", isGoogle.ToString()), ("AppID", isFacebook || isGoogle ? appID : ""));

        static Page CheckEmail(Browser b, string email, bool isFacebook = false, bool isGoogle = false) =>
            b.Ajax("/Home/CheckEmail", ("email", email), ("isFacebook", isFacebook.ToString()), ("isGoogle", isGoogle.ToString()));

        static Page SaveBuyer(Browser b, int id, string first, string photo = "") =>
            b.Ajax("/Buyer/SaveBuyerProfile", ("profileID", id.ToString()), ("titleID", "2"), ("firstName", first), ("lastName", "Lee"), ("phoneNumber", "0300-1234567"),
                ("DOB", "1990-04-05"), ("genderID", "2"), ("maritalStatusID", "1"), ("address", "12 Palm Road"), ("addressTypeID", "1"), ("countryID", "2"), ("cityID", "3"),
                ("description", "Loves biryani"), ("profilePhoto", photo));

        static (int width, int height) PngSize(string path)
        {
            byte[] b = File.ReadAllBytes(path);
            return ((b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19], (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23]);
        }

        [Fact]
        public void SignUpGivesBuyerAndSellerTheirRoles()
        {
            var b = site.Browser();
            string buyer = NewEmail("buyer"), seller = NewEmail("seller");
            Assert.Equal("true", CheckEmail(b, buyer).Body);

            int buyerID = JoinId(b, buyer, "Pass-1");
            int sellerID = JoinId(b, seller, "Pass-2", isSeller: true);

            Assert.Equal(buyer + "|0|1|0", site.Sql($"select email, isSeller, isActive, isDeleted from Profile where profileID = {buyerID}"));
            Assert.Equal("4", site.Sql($"select group_concat(roleID) from UserRole where profileID = {buyerID}"));
            Assert.Equal("", site.Sql($"select profileID from Seller where profileID = {buyerID}"));
            Assert.Equal("1", site.Sql($"select isSeller from Profile where profileID = {sellerID}"));
            Assert.Equal("3", site.Sql($"select group_concat(roleID) from UserRole where profileID = {sellerID}"));
            Assert.Matches("^2\\|[0-9a-f-]{36}$", site.Sql($"select registrationStatusID, FolderID from Seller where profileID = {sellerID}"));
            Assert.Equal("\"Exist\"", CheckEmail(b, buyer).Body);
        }

        [Fact]
        public void SignUpAgainAnswersExistAndSocialFlagsKeepAccountsApart()
        {
            var b = site.Browser();
            string email = NewEmail("again");
            JoinId(b, email, "Pass-1");
            Assert.Equal("\"Exist\"", Join(b, email, "Pass-1").Body);
            Assert.Equal("1", site.Sql($"select count(*) from Profile where email = '{email}'"));
            Assert.Equal(200, Join(b, email, "", isGoogle: true).Status);
            Assert.Equal("1", site.Sql($"select count(*) from Profile where email = '{email}'"));
            Assert.Equal(400, SignIn(site.Browser(), email, "", isGoogle: true).Status);

            string fb = NewEmail("fb");
            int fbID = int.Parse(Join(b, fb, "", isFacebook: true).Body);
            Assert.Equal("1|0|app-1", site.Sql($"select isFacebook, isGoogle, token from Profile where profileID = {fbID}"));
            Assert.Equal("\"Exist\"", Join(b, fb, "", isFacebook: true).Body);
            Assert.Equal("\"Exist\"", CheckEmail(b, fb, isFacebook: true).Body);
            Assert.Equal("true", CheckEmail(b, fb, isGoogle: true).Body);
            Assert.Equal(fbID.ToString(), SignIn(b, fb, "", isFacebook: true).Body);
            Assert.Equal(400, SignIn(site.Browser(), fb, "", isFacebook: true, appID: "").Status);
            Assert.Equal(400, SignIn(site.Browser(), fb, "", isGoogle: true).Status);
            // a social account has no password: an empty one must not sign it in
            Assert.Equal(400, SignIn(site.Browser(), fb, "").Status);

            string google = NewEmail("google");
            int googleID = int.Parse(Join(b, google, "", isSeller: true, isGoogle: true).Body);
            Assert.Equal(googleID.ToString(), SignIn(site.Browser(), google, "", isGoogle: true).Body);
        }

        [Fact]
        public void SignInShowsTheUserAndLogOffForgetsIt()
        {
            var b = site.Browser();
            string email = NewEmail("signin");
            int id = JoinId(b, email, "Pass-1");
            Assert.DoesNotContain("Signed in as", b.Get("/").Body);

            Assert.Equal(id.ToString(), SignIn(b, email, "Pass-1").Body);
            var home = b.Get("/").Body;
            Assert.Contains("Signed in as " + email, home);
            Assert.Contains("/Buyer/Dashboard", home);

            var off = b.Get("/Home/LogOff");
            Assert.Equal(302, off.Status);
            Assert.DoesNotContain("Signed in as", b.Get("/").Body);
            Assert.Equal(302, b.Get("/Buyer/Dashboard").Status);
        }

        [Fact]
        public void WrongPasswordIsRefusedWithoutSession()
        {
            var b = site.Browser();
            string email = NewEmail("wrong");
            JoinId(b, email, "Pass-1");
            var page = SignIn(b, email, "pass-1");
            Assert.Equal(400, page.Status);
            Assert.Contains("Email does not exist.", page.Body);
            Assert.Equal(400, SignIn(b, NewEmail("nobody"), "Pass-1").Status);
            Assert.DoesNotContain("Signed in as", b.Get("/").Body);
        }

        [Fact]
        public void ForgotPasswordMailLeadsToANewPassword()
        {
            var b = site.Browser();
            string email = NewEmail("forgot");
            int id = JoinId(b, email, "Old-Pass");
            Assert.Contains("name=\"email\"", b.Get("/Home/ForgotPassword").Body);

            var sent = b.Ajax("/Home/ForgotPassword", ("email", email));
            Assert.Equal("true", sent.Body);
            string mail = Assert.Single(site.MailsTo(email));
            Assert.Contains("Subject: Forgot Password", mail);
            string link = Regex.Match(mail, "href=\"([^\"]*/Home/RecoverPassword/\\?id=[^\"]+)\"").Groups[1].Value;
            Assert.Matches("\\?id=[0-9a-f]{32}$", link);

            var r = site.Browser();
            var recover = r.Get(new Uri(link).PathAndQuery);
            Assert.Equal(200, recover.Status);
            Assert.Contains($"name=\"UserID\" value=\"{id}\"", recover.Body);

            Assert.Equal("{\"isExists\":0}", b.Ajax("/Home/RecoverPassword", ("UserID", id.ToString()), ("Password", "Not-Mine")).Body);
            Assert.Equal("{\"isExists\":1}", r.Ajax("/Home/RecoverPassword", ("UserID", id.ToString()), ("Password", "New-Pass")).Body);
            Assert.Equal(id.ToString(), SignIn(site.Browser(), email, "New-Pass").Body);
            Assert.Equal(400, SignIn(site.Browser(), email, "Old-Pass").Status);
        }

        [Fact]
        public void RecoveryOfUnknownEmailOrProfileChangesNothing()
        {
            var b = site.Browser();
            string known = NewEmail("known"), unknown = NewEmail("unknown");
            JoinId(b, known, "Pass-1");

            var page = b.Ajax("/Home/ForgotPassword", ("email", unknown));
            Assert.Equal(400, page.Status);
            Assert.Contains("Email does not exists.", page.Body);
            Assert.Empty(site.MailsTo(unknown));

            Assert.Equal("{\"isExists\":true}", b.Ajax("/Home/ReconverPassword", ("email", known.ToUpperInvariant())).Body);
            Assert.Equal("{\"isExists\":false}", b.Ajax("/Home/ReconverPassword", ("email", unknown)).Body);
            int missing = int.Parse(site.Sql("select max(profileID) + 1000 from Profile"));
            Assert.Equal("{\"isExists\":0}", b.Ajax("/Home/RecoverPassword", ("UserID", missing.ToString()), ("Password", "x")).Body);
        }

        [Fact]
        public void SocialSignInRunsThroughTheStandIns()
        {
            var b = site.Browser();
            string email = NewEmail("social");
            var login = b.Get("/Home/Facebook?login_hint=" + Uri.EscapeDataString(email));
            Assert.Equal(302, login.Status);
            Assert.Contains("/Home/facebookCallback?code=" + Uri.EscapeDataString(email), login.Location);

            using (var raw = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            using (var callback = raw.GetAsync(new Uri(new Uri(site.Url), login.Location)).Result)
            {
                Assert.Equal(302, (int)callback.StatusCode);
                Assert.Equal("/", callback.Headers.Location.OriginalString);
                Assert.Contains(callback.Headers.GetValues("Set-Cookie"), c => c.Contains("AUTH="));
            }

            var google = b.Get("/Home/Login?returnUrl=" + Uri.EscapeDataString("/Home/AboutUs"));
            Assert.Equal(302, google.Status);
            Assert.Contains("/Home/ExternalLoginCallback?ReturnUrl=%2FHome%2FAboutUs", google.Location);
            var back = b.Get(google.Location);
            Assert.Equal(302, back.Status);
            Assert.EndsWith("/Home/AboutUs", back.Location);
            Assert.DoesNotContain("evil", b.Get("/Home/ExternalLoginCallback?returnUrl=" + Uri.EscapeDataString("http://evil.example/")).Location);

            var signIn = b.Get("/Home/SignIn");
            Assert.Equal(302, signIn.Status);
            Assert.Contains("GoogleLoginCB", signIn.Location);
        }

        [Fact]
        public void BuyerRegistrationStoresProfilePictureAndMail()
        {
            var b = site.Browser();
            string email = NewEmail("reg");
            int id = JoinId(b, email, "Pass-1");

            var form = b.Get("/Buyer/Registration/" + id);
            Assert.Equal(200, form.Status);
            foreach (string text in new[] { $"name=\"profileID\" value=\"{id}\"", "United Arab Emirates", "Dubai", "Mrs", "Female", "Married", "Office" })
                Assert.Contains(text, form.Body);

            string photo = b.Upload("/Buyer/UploadProfilePic", "file", "my face.png", Png).Body.Trim('"');
            Assert.EndsWith("myface.png", photo);
            string folder = Path.Combine(site.SitePath, "uploads", "ProfilePictures");
            Assert.Equal((90, 60), PngSize(Path.Combine(folder, photo)));
            Assert.Equal((70, 70), PngSize(Path.Combine(folder, "thumb-70", photo)));
            Assert.Equal((200, 200), PngSize(Path.Combine(folder, "thumb-200", photo)));

            Assert.Equal("{\"savedBuyerProfileResult\":\"1\"}", SaveBuyer(b, id, "Ann", photo).Body);
            Assert.Equal($"Ann|Lee|0300-1234567|1990-04-05 00:00:00|2|3|{photo}|1",
                site.Sql($"select firstName, lastName, phoneNumber, DOB, countryID, cityID, profilePhoto, isActive from Profile where profileID = {id}"));
            Assert.Equal("12 Palm Road|1|3", site.Sql($"select address, addressTypeID, cityID from UserAddress where profileID = {id}"));

            string mail = Assert.Single(site.MailsTo(email));
            Assert.Contains("Allano Buyer Registration", mail);
            Assert.Contains("buyer registration is complete", mail);
            Assert.DoesNotMatch("\\[[A-Za-z]+\\]", mail);

            var home = b.Get("/").Body;
            Assert.Contains("Signed in as " + email.Split('@')[0], home);
            Assert.Contains("thumb-70/" + photo, home);
        }

        [Fact]
        public void BuyerDashboardAndProfileShowTheStoredProfile()
        {
            var b = site.Browser();
            string email = NewEmail("dash");
            int id = JoinId(b, email, "Pass-1");
            SignIn(b, email, "Pass-1");
            Assert.Contains("Welcome " + email, b.Get("/Buyer/Dashboard").Body);
            SaveBuyer(b, id, "Dina");

            var dashboard = b.Get("/Buyer/Dashboard");
            Assert.Equal(200, dashboard.Status);
            Assert.Contains("Welcome " + email.Split('@')[0], dashboard.Body);
            Assert.Contains("Loves biryani", dashboard.Body);

            var edit = b.Get("/Buyer/EditProfile");
            Assert.Equal(200, edit.Status);
            Assert.Contains($"name=\"id\" value=\"{id}\"", edit.Body);

            string info = b.Ajax("/Buyer/GetProfileInformation", ("id", id.ToString())).Body;
            Assert.Contains($"\"profileID\":{id},", info);
            Assert.Contains("\"firstName\":\"Dina\"", info);
            Assert.Contains("\"DOBTicks\":" + new DateTime(1990, 4, 5).Ticks, info);
            Assert.Contains("\"address\":\"12 Palm Road\"", info);
            Assert.DoesNotContain("\"password\":\"", info);

            var stranger = site.Browser();
            Assert.DoesNotContain("Dina", stranger.Ajax("/Buyer/GetProfileInformation", ("id", id.ToString())).Body);
            Assert.DoesNotContain("\"1\"", SaveBuyer(stranger, id, "Eve").Body);
            Assert.Equal("Dina", site.Sql($"select firstName from Profile where profileID = {id}"));
        }

        [Fact]
        public void BuyerMistakesChangeNothing()
        {
            var b = site.Browser();
            foreach (string path in new[] { "/Buyer/Dashboard", "/Buyer/EditProfile", "/Buyer/Registration/0" })
            {
                var page = b.Get(path);
                Assert.Equal(302, page.Status);
                Assert.Equal("/", new Uri(new Uri(site.Url), page.Location).AbsolutePath);
            }
            int missing = int.Parse(site.Sql("select max(profileID) + 1000 from Profile"));
            string info = b.Ajax("/Buyer/GetProfileInformation", ("id", missing.ToString())).Body;
            Assert.Contains("\"profileID\":0,", info);
            Assert.Contains("\"addressList\":[]", info);
            Assert.DoesNotContain("\"1\"", SaveBuyer(b, missing, "Nobody").Body);
            Assert.Equal("0", site.Sql($"select count(*) from UserAddress where profileID = {missing}"));
            Assert.Equal(302, b.Get("/Buyer/Dashboard").Status);
            foreach (string path in new[] { "/Buyer/SendBuyerRegistrationEmail", "/Home/SendBuyerRegistrationEmail", "/Home/SendForgotPasswordEmail?link=x&" })
                Assert.Equal(404, b.Get(path + (path.EndsWith("&") ? "" : "?") + "email=spam@example.com").Status);
            Assert.Empty(site.MailsTo("spam@example.com"));

            string folder = Path.Combine(site.SitePath, "uploads", "ProfilePictures");
            Func<int> texts = () => Directory.Exists(folder) ? Directory.GetFiles(folder, "*notes.txt").Length : 0;
            int before = texts();
            Assert.Equal("\"\"", b.Upload("/Buyer/UploadProfilePic", "file", "notes.txt", new byte[] { 104, 105 }).Body);
            Assert.Equal(before, texts());
        }

        [Fact]
        public void SellerChangesPasswordWithTheOldOne()
        {
            var b = site.Browser();
            string email = NewEmail("chef");
            int id = JoinId(b, email, "Old-Pass", isSeller: true);
            SignIn(b, email, "Old-Pass");

            var page = b.Get("/Seller/ChangePassword");
            Assert.Equal(200, page.Status);
            Assert.Contains("Change password of " + email, page.Body);

            Assert.Equal("true", b.Ajax("/Seller/ChangePassword", ("OldPassword", "Old-Pass"), ("Password", "New-Pass")).Body);
            Assert.Equal(id.ToString(), SignIn(site.Browser(), email, "New-Pass").Body);
            Assert.Equal(400, SignIn(site.Browser(), email, "Old-Pass").Status);
        }

        [Fact]
        public void SellerPasswordNeedsTheRightOldOneAndASession()
        {
            var b = site.Browser();
            string email = NewEmail("chef2");
            int id = JoinId(b, email, "Old-Pass", isSeller: true);
            SignIn(b, email, "Old-Pass");

            Assert.Equal("false", b.Ajax("/Seller/ChangePassword", ("OldPassword", "Wrong"), ("Password", "New-Pass")).Body);
            Assert.Equal("false", b.Ajax("/Seller/ChangePassword", ("OldPassword", ""), ("Password", "New-Pass")).Body);
            Assert.Equal(id.ToString(), SignIn(site.Browser(), email, "Old-Pass").Body);

            var signedOut = site.Browser();
            Assert.Equal(401, signedOut.Get("/Seller/ChangePassword").Status);
            Assert.Equal(401, signedOut.Ajax("/Seller/ChangePassword", ("OldPassword", "Old-Pass"), ("Password", "x")).Status);
            Assert.Equal(id.ToString(), SignIn(site.Browser(), email, "Old-Pass").Body);
        }
    }
}
