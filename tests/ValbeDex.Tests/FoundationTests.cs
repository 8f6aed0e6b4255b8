/*
 * Checks the public pages, the shared layout and administrator sign-in against the shared site.
 * Test data goes straight into the database through SQL helpers: a seller with three orders of
 * status 6 and rating 5, that seller's meals, and accounts given profile 1's password. Pages are
 * then fetched, and exact HTML fragments or the status in the sign-in replies are asserted. Status
 * accepts escaped or plain quotes, because the sign-in replies wrap their JSON inside a string.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace ValbeDex.Tests
{
    [Collection("Site")]
    public class FoundationTests
    {
        /// <summary>
        /// Shared fixture with fresh browsers, raw SQL and the seeded data; injected per test by
        /// the "Site" collection.
        /// </summary>
        readonly SiteFixture site;

        public FoundationTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// Ten hex digits of a new GUID keep seeded usernames and titles unique, so page-content
        /// assertions match only this test's rows.
        /// </summary>
        static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 10);

        /// <summary>The status of AdminLogin's answers (a JSON text inside a JSON string).</summary>
        static string Status(Page page) => Regex.Match(page.Body, "\"status\\\\?\"\\s*:\\s*\\\\?\"([^\"\\\\]+)").Groups[1].Value;

        /// <summary>An active seller of the given country with a few delivered orders; returns its profileID.</summary>
        string Seller(string name, int countryID) =>
            site.Sql($"INSERT INTO Profile (username, email, password, countryID, isSeller) VALUES ('{name}', '{name}@test.local', 'x', {countryID}, 1); " +
                $"INSERT INTO Seller (profileID, displayTitle, registrationStatusID) VALUES (last_insert_rowid(), '{name} Kitchen', 3); " +
                $"INSERT INTO Orders (sellerProfileID, orderStatusID, rating) SELECT p.profileID, 6, 5 FROM Profile p, (SELECT 1 UNION ALL SELECT 2 UNION ALL SELECT 3) WHERE p.username = '{name}'; " +
                $"SELECT profileID FROM Profile WHERE username = '{name}';");

        /// <summary>
        /// Inserts a featured meal in category 1 and returns its new id, read with
        /// last_insert_rowid in the same batch.
        /// </summary>
        string Meal(string profileID, string title, int price, int isDeleted = 0) =>
            site.Sql($"INSERT INTO Meal (profileID, title, price, category, isFeature, isDeleted) VALUES ({profileID}, '{title}', {price}, '1', 1, {isDeleted}); SELECT last_insert_rowid();");

        /// <summary>An administrator (or, with role 4, a buyer) whose password is the seeded administrator's.</summary>
        string Account(int roleID)
        {
            // The name doubles as the username the tests sign in with.
            string name = Unique("adm");
            // Copying profile 1's password column means the new account signs in with the password
            // the tests post, "Admin@123".
            site.Sql($"INSERT INTO Profile (username, email, password, isSeller) SELECT '{name}', '{name}@test.local', password, 0 FROM Profile WHERE profileID = 1; " +
                $"INSERT INTO UserRole (profileID, roleID) VALUES (last_insert_rowid(), {roleID});");
            return name;
        }

        [Fact]
        public void HomePageListsLookupsPopularSellersFoodsAndDealOfTheDay()
        {
            string chef = Unique("chef");
            // Country 2 is the one the home page lists; a seller in country 1 is left out, as the
            // next test shows.
            string seller = Seller(chef, 2);
            string biryani = Meal(seller, chef + " Biryani", 25), kheer = Meal(seller, chef + " Kheer", 10);
            // Linking the biryani to the seller's latest order puts it among ordered foods. The
            // deal bundles both meals at 30 and is flagged as deal of the day.
            site.Sql($"INSERT INTO OrderItem (orderID, mealID) SELECT MAX(orderID), {biryani} FROM Orders WHERE sellerProfileID = {seller}; " +
                $"INSERT INTO Deal (profileID, title, description, price, isDealOftheDay) VALUES ({seller}, '{chef} Lunch', 'Both meals', 30, 1); " +
                $"INSERT INTO DealItem (dealID, mealID) SELECT last_insert_rowid(), mealID FROM Meal WHERE mealID IN ({biryani}, {kheer});");

            var page = site.Browser().Get("/");

            Assert.Equal(200, page.Status);
            Assert.Contains("<li><a href=\"/Home/DiscoverFoods?CategoryID=1\">Pakistani</a>", page.Body);
            Assert.Contains("<option value=\"2\">United Arab Emirates</option>", page.Body);
            Assert.Contains($"<a href=\"/Home/ChefDetail/{seller}\">{chef} Kitchen</a>", page.Body);
            Assert.Contains($"{chef} Biryani</a> by {chef} Kitchen: 25", page.Body);
            Assert.Contains($"<strong>{chef} Lunch</strong> by {chef} Kitchen: 30", page.Body);
            // The meals' separate prices are summed, 25 + 10 = 35, next to the deal price of 30.
            Assert.Contains("(the meals alone: 35", page.Body);
            Assert.Contains($"<a href=\"/Home/MealDetail?id={kheer}\">{chef} Kheer</a>", page.Body);
        }

        [Fact]
        public void HomePageLeavesOutDeletedMealsAndOtherCountries()
        {
            string chef = Unique("chef"), abroad = Unique("chef");
            // The seller still appears while its deleted meal does not.
            Meal(Seller(chef, 2), chef + " Deleted", 5, isDeleted: 1);
            Meal(Seller(abroad, 1), abroad + " Abroad", 5);

            var body = site.Browser().Get("/").Body;

            Assert.Contains(chef + " Kitchen", body);
            Assert.DoesNotContain(chef + " Deleted", body);
            Assert.DoesNotContain(abroad, body);
        }

        [Fact]
        public void InformationPagesRenderInTheLayout()
        {
            var browser = site.Browser();
            // Each information page must render its own heading inside the layout, with the brand
            // link and the terms link.
            foreach (var (path, heading) in new[] {
                ("/Home/BecomeASeller", "Become a seller"), ("/Home/AboutUs", "About us"), ("/Home/PrivacyPolicy", "Privacy policy"),
                ("/Home/TermConditions", "Terms and conditions"), ("/Home/SellerProfile", "Seller profile"), ("/Home/MealDetail", "Meal"),
                ("/Home/SearchResult", "Search") })
            {
                var page = browser.Get(path);
                Assert.Equal(200, page.Status);
                Assert.Contains("<h1>" + heading + "</h1>", page.Body);
                Assert.Contains("<a class=\"brand\" href=\"/\">Allano</a>", page.Body);
                Assert.Contains("<a href=\"/Home/TermConditions\">Terms and conditions</a>", page.Body);
            }
            // The layout's menu also lists the dessert category by its id.
            Assert.Contains("<li><a href=\"/Home/DiscoverFoods?CategoryID=3\">Desserts</a></li>", browser.Get("/Home/AboutUs").Body);
        }

        [Fact]
        public void LayoutNamesTheSignedInClient()
        {
            var browser = site.Browser();
            string email = Unique("buyer") + "@test.local";
            Assert.Contains("<a href=\"/Home/Index?Page=SignIn\">Sign in</a>", browser.Get("/Home/PrivacyPolicy").Body);

            // Registers the account, then signs in through the client login.
            browser.Join(email, email, "Secret1", false);
            var login = browser.ClientLogin(email, "Secret1");

            Assert.Equal(200, login.Status);
            var body = browser.Get("/Home/PrivacyPolicy").Body;
            Assert.Contains("Signed in as " + email, body);
            Assert.DoesNotContain("Page=SignIn\">Sign in</a>", body);
        }

        [Fact]
        public void AdministratorSignsInWithTheRightPasswordOnly()
        {
            var browser = site.Browser();
            // A wrong password is refused, and admin pages still redirect.
            Assert.Equal("Login Error", Status(browser.SignInAdmin(password: "Wrong@123")));
            Assert.Equal(302, browser.Get("/AdminCategory").Status);

            var page = browser.SignInAdmin();

            Assert.Equal("SUCCESS", Status(page));
            Assert.Contains("AdminHome", page.Body);
            var admin = browser.Get("/AdminCategory");
            Assert.Equal(200, admin.Status);
            Assert.Contains("Signed in as admin", admin.Body);
        }

        [Fact]
        public void SignInRefusesBuyersAndPostsWithoutTheAntiForgeryToken()
        {
            var browser = site.Browser();
            // An account with the buyer role is refused even with the correct password.
            Assert.Equal("Login Error", Status(browser.SignInAdmin(Account(4), "Admin@123")));
            Assert.Equal(302, browser.Get("/AdminCategory").Status);

            // A sign-in posted without the anti-forgery token does not succeed, and no session
            // results.
            var noToken = browser.Ajax("/AdminLogin", ("UserName", "admin"), ("Password", "Admin@123"));

            Assert.NotEqual("SUCCESS", Status(noToken));
            Assert.Equal(302, browser.Get("/AdminCategory").Status);
        }

        [Fact]
        public void AdministratorChangesPasswordThenLogsOff()
        {
            string name = Account(1);
            var browser = site.Browser();
            Assert.Equal("SUCCESS", Status(browser.SignInAdmin(name, "Admin@123")));
            Assert.Contains("<h1>Change password</h1>", browser.Get("/AdminLogin/ChangePassword").Body);

            // A wrong old password and an unchanged password are rejected with distinct statuses
            // before a valid change succeeds.
            Assert.Equal("WrongOldPassword", Status(browser.Ajax("/AdminLogin/ChangePassword", ("OldPassword", "Nope@123"), ("Password", "New@4567"))));
            Assert.Equal("SameOldPassword", Status(browser.Ajax("/AdminLogin/ChangePassword", ("OldPassword", "Admin@123"), ("Password", "Admin@123"))));
            Assert.Equal("SUCCESS", Status(browser.Ajax("/AdminLogin/ChangePassword", ("OldPassword", "Admin@123"), ("Password", "New@4567"))));

            // Log-off answers with JSON naming the AdminLogin controller.
            Assert.Contains("\"Controller\":\"AdminLogin\"", browser.Ajax("/AdminLogin/LogOff").Body);
            Assert.Equal(302, browser.Get("/AdminCategory").Status);
            // After the change only the new password signs in.
            Assert.Equal("Login Error", Status(browser.SignInAdmin(name, "Admin@123")));
            Assert.Equal("SUCCESS", Status(browser.SignInAdmin(name, "New@4567")));
            Assert.Equal(200, browser.Get("/AdminCategory").Status);
        }

        [Fact]
        public void AdminPageWithoutAdministratorRedirectsHome()
        {
            var page = site.Browser().Get("/AdminCategory");
            Assert.Equal(302, page.Status);
            // The redirect for a non-administrator points to the home page.
            Assert.EndsWith("/Home", page.Location);
        }

        [Fact]
        public void SignedOutAdminRequestsAreTurnedAway()
        {
            var browser = site.Browser();

            // Signed-out requests get three different answers: Ajax gets UserInfo JSON, a GET
            // redirects to AdminLogin, and a form post gets a logged-out message.
            Assert.Contains("\"UserInfo\":", browser.Ajax("/AdminCategory/GetAllCategories").Body);
            Assert.EndsWith("/AdminLogin", browser.Get("/AdminLogin/ChangePassword").Location);
            Assert.Contains("User is logged out", browser.Post("/AdminLogin/ChangePassword", ("OldPassword", "Admin@123"), ("Password", "x")).Body);
            // Public pages stay reachable without signing in.
            Assert.Equal(200, browser.Get("/Home/AboutUs").Status);
        }
    }
}
