/*
 * Checks the pages a visitor uses: country choice, food, chef and package searches with their
 * filters and paging, seller search answers, featured and popular sellers, contact us and the
 * newsletter. Tests share the Site collection's database, so each builds its own seller, meals,
 * deals or packages under a fresh tag and searches only by that tag. Setup goes through the
 * seller's own endpoints and checks through a browser without session. SellerSwitchedOff signs in
 * an administrator to switch a seller off, showing that an inactive seller drops out of the lists
 * until switched on again.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ValbeDex.Tests
{
    /// <summary>The public site: country choice, discover foods and chefs, seller search answers, packages, contact us, newsletter.</summary>
    [Collection("Site")]
    public class PublicSiteTests
    {
        readonly SiteFixture site;

        public PublicSiteTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// "t" plus ten hex digits of a new GUID; searching by it matches only the rows this test
        /// made.
        /// </summary>
        static string Tag() => "t" + Guid.NewGuid().ToString("N").Substring(0, 10);

        /// <summary>A seller who joined, signed in and saved personal info: kitchen "Kitchen of {name}", cooking category 1, address "1 {name} Street" in the country.</summary>
        (Browser browser, string id) Seller(string name, int country = 2, int city = 3)
        {
            var b = site.Browser();
            string id = b.Join(name + "@ex.com", name, "Pass@1", true).Body;
            // ClientLogin answers the profile id, the same one that Join returned.
            Assert.Equal(id, b.ClientLogin(name + "@ex.com", "Pass@1").Body);
            // The save answers true; its fields set the texts the searches look for: kitchen
            // title, description, category 1, and an address whose country and city the
            // country-bound searches use.
            Assert.Equal("true", b.Ajax("/Seller/SaveSellerPersonalInfo", ("profileID", id), ("isEditProfile", "false"), ("address.addressID", "0"),
                ("User.isSeller", "true"), ("User.firstName", name), ("User.email", name + "@ex.com"), ("displayTitle", "Kitchen of " + name),
                ("description", "Home food by " + name), ("FoodCategory", "1"), ("address.address", "1 " + name + " Street"), ("address.addressTypeID", "1"),
                ("address.countryID", country.ToString()), ("address.cityID", city.ToString())).Body);
            return (b, id);
        }

        /// <summary>
        /// Creates a meal and returns the body, used as the meal id; delivery time defaults to 60
        /// minutes and category to 1, which the filter tests count on.
        /// </summary>
        static string Meal(Browser seller, string id, string title, int price, int deliveryTime = 60, int category = 1) =>
            seller.Ajax("/Seller/CreateFoodItem", ("mealID", "0"), ("profileID", id), ("title", title), ("description", "Tasty " + title),
                ("price", price.ToString()), ("deliveryTime", deliveryTime.ToString()), ("mealTypeID", "1"), ("category", category.ToString())).Body;

        /// <summary>
        /// Creates a deal made of the meal ids in mealIDs, optionally as the deal of the day that
        /// the home page shows.
        /// </summary>
        static string Deal(Browser seller, string id, string title, int price, string mealIDs, bool ofTheDay = false) =>
            seller.Ajax("/Seller/CreateFoodDeal", ("dealID", "0"), ("profileID", id), ("title", title), ("description", "Deal " + title), ("price", price.ToString()),
                ("deliveryTime", "45"), ("category", "1"), ("MealItemIds", mealIDs), ("isDealOftheDay", ofTheDay ? "true" : "false")).Body;

        /// <summary>
        /// Type 1 saves a weekly package, and any other type a monthly one.
        /// </summary>
        static string Package(Browser seller, string id, string title, int type, int price) =>
            seller.Ajax(type == 1 ? "/Seller/SaveWeeklyPackage" : "/Seller/SaveMonthlyPackage", ("SellerID", id), ("Package.PackageID", "0"), ("Package.SellerID", id),
                ("Package.PackageType", type.ToString()), ("Package.title", title), ("Package.description", "Package " + title), ("Package.price", price.ToString()), ("Package.isActive", "true")).Body;

        /// <summary>The texts of the links of a result page that start with the prefix, in page order.</summary>
        static string[] Titles(string body, string prefix) =>
            Regex.Matches(body, ">(" + prefix + "[^<]*)</a>").Cast<Match>().Select(m => m.Groups[1].Value).Distinct().ToArray();

        [Fact]
        public void CountryChoiceIsKeptInTheSessionAndShownOnTheNextPage()
        {
            var b = site.Browser();
            // Country 3 is offered as United States; choosing it answers that id and the $ sign.
            Assert.Contains("<option value=\"3\">United States</option>", b.Get("/Home/OverlaySelection").Body);
            string answer = b.Ajax("/Home/SetCountryData", ("id", "3")).Body;
            Assert.Contains("\"countryID\":3", answer);
            Assert.Contains("\"currSign\":\"$\"", answer);
            // The choice is kept in the session, so the next page shows that country's note;
            // choosing 2 switches both the note and the currency on the food page.
            Assert.Contains("United States: prices in $, distances in mile. </p>", b.Get("/Home/Index").Body);
            b.Ajax("/Home/SetCountryData", ("id", "2"));
            Assert.Contains("United Arab Emirates: prices in AED, distances in km. Halal food only.", b.Get("/Home/Index").Body);
            Assert.Contains("AED</label>", b.Get("/Home/DiscoverFoods").Body);
        }

        [Fact]
        public void DiscoverFoodsFindsMealsAndDealsOfTheTerm()
        {
            string tag = Tag();
            var (s, id) = Seller(tag);
            // Biryani at 25 and Hummus at 4321 are meals, and Feast is a deal of the day made of
            // Biryani.
            string biryani = Meal(s, id, tag + " Biryani", 25);
            Meal(s, id, tag + " Hummus", 4321);
            Deal(s, id, tag + " Feast", 33, biryani, ofTheDay: true);
            var b = site.Browser();
            Assert.Contains("<strong>" + tag + " Feast</strong>", b.Get("/").Body);

            string page = b.Get("/Home/DiscoverFoods?term=" + tag).Body;
            Assert.Contains("value=\"" + tag + "\"", page);
            Assert.Contains(">Desserts</option>", page);
            // The price slider's upper bound reaches at least the highest meal price, 4321.
            Assert.True(double.Parse(Regex.Match(page, "name=\"EndPrice\" min=\"0\" max=\"([0-9.]+)\"").Groups[1].Value) >= 4321);

            string results = b.Get("/Home/DiscoverFoodsResults?term=" + tag).Body;
            Assert.Contains("Foods (2)", results);
            Assert.Contains("Deals (1)", results);
            // Titles lists the tag's two meal links in page order, the later-made Hummus first.
            Assert.Equal(new[] { tag + " Hummus", tag + " Biryani" }, Titles(results, tag));
            Assert.Contains(tag + " Feast by <a href=\"/Home/ChefDetail/" + id + "\"", results);

            // The main search for the tag plus "Bir" matches only Biryani.
            string main = b.Get("/Home/MainSearchResults?term=" + tag + " Bir").Body;
            Assert.Contains("Foods (1)", main);
            Assert.Equal(new[] { tag + " Biryani" }, Titles(main, tag));

            // Once the seller is switched off, its foods, deals and deal of the day vanish;
            // switching it on again brings them back.
            var admin = SellerSwitchedOff(id);
            results = b.Get("/Home/DiscoverFoodsResults?term=" + tag).Body;
            Assert.Contains("Foods (0)", results);
            Assert.Contains("Deals (0)", results);
            Assert.Contains("Foods (0)", b.Get("/Home/MainSearchResults?term=" + tag + " Bir").Body);
            Assert.DoesNotContain(tag + " Feast", b.Get("/").Body);
            admin.Ajax("/AdminSeller/MarkActiveSeller", ("id", id), ("isActive", "true"));
            Assert.Contains("Deals (1)", b.Get("/Home/DiscoverFoodsResults?term=" + tag).Body);
            Assert.Contains("<strong>" + tag + " Feast</strong>", b.Get("/").Body);
        }

        /// <summary>The administrator switches the seller off through the admin sellers page; the signed-in administrator's browser.</summary>
        Browser SellerSwitchedOff(string id)
        {
            var admin = site.Browser();
            // SignInAdmin answers SUCCESS, and MarkActiveSeller answers obj "1" when it switched
            // the seller off.
            Assert.Contains("SUCCESS", admin.SignInAdmin().Body);
            Assert.Contains("\"obj\":\"1\"", admin.Ajax("/AdminSeller/MarkActiveSeller", ("id", id), ("isActive", "false")).Body);
            return admin;
        }

        [Fact]
        public void DiscoverFoodsFiltersByDeliveryTimePriceAndCategoryAndPages()
        {
            string tag = Tag();
            var (s, id) = Seller(tag);
            // Eleven meals: Quick delivers in 20 minutes, Cheap costs 5, Sweet is category 3, and
            // eight Plain meals cost 50 with the default 60 minutes.
            Meal(s, id, tag + " Quick", 50, deliveryTime: 20);
            Meal(s, id, tag + " Cheap", 5);
            string sweet = Meal(s, id, tag + " Sweet", 50, category: 3);
            for (int i = 1; i <= 8; i++)
                Meal(s, id, tag + " Plain " + i, 50);
            var b = site.Browser();
            Func<string, string> results = query => b.Get("/Home/DiscoverFoodsResults?term=" + tag + "&" + query).Body;

            // DeliveryTime 30 keeps only Quick, while 0 sets no limit; price 1 to 10 keeps Cheap,
            // 40 to 60 keeps the ten meals at 50, and a StartPrice that is not a number is
            // ignored.
            Assert.Equal(new[] { tag + " Quick" }, Titles(results("DeliveryTime=30"), tag));
            Assert.Contains("Foods (11)", results("DeliveryTime=0"));
            Assert.Equal(new[] { tag + " Cheap" }, Titles(results("StartPrice=1&EndPrice=10"), tag));
            Assert.Contains("Foods (10)", results("StartPrice=40&EndPrice=60"));
            Assert.Contains("Foods (11)", results("StartPrice=abc"));
            Assert.Equal(new[] { tag + " Sweet" }, Titles(results("CategoryID=3"), tag));

            // Ten to a page splits eleven meals into 10 and 1; the page links keep PageSize, and
            // Quick, made first, stands alone on page 2.
            string first = results("PageSize=10");
            Assert.Equal(10, Titles(first, tag).Length);
            Assert.Contains("<strong>1</strong>", first);
            Assert.Contains("pageIndex=2\">2</a>", first);
            Assert.Contains("PageSize=10&amp;pageIndex=2", first);
            string second = results("PageSize=10&pageIndex=2");
            Assert.Equal(new[] { tag + " Quick" }, Titles(second, tag));
            Assert.Contains("<strong>2</strong>", second);

            // The main search shows no pager, and a meal switched off drops out of both searches.
            Assert.DoesNotContain("pageIndex=2", b.Get("/Home/MainSearchResults?term=" + tag).Body);
            s.Ajax("/Seller/MarkActiveMeal", ("id", sweet), ("isActive", "false"));
            Assert.Contains("Foods (10)", results(""));
            Assert.DoesNotContain(tag + " Sweet", b.Get("/Home/MainSearchResults?term=" + tag).Body);
        }

        [Fact]
        public void DiscoverChefsFindsTheSellerAndTheChefPageShowsTheMenu()
        {
            string tag = Tag();
            var (s, id) = Seller(tag);
            Meal(s, id, tag + " Karahi", 40);
            var b = site.Browser();

            Assert.Contains(">Pakistani</option>", b.Get("/Home/DiscoverChefs").Body);
            string results = b.Get("/Home/DiscoverChefsResults?term=" + tag).Body;
            Assert.Contains("Chefs (1)", results);
            // A chef result links the kitchen title to the chef page, opened in the top frame.
            Assert.Contains("<a href=\"/Home/ChefDetail/" + id + "\" target=\"_top\">Kitchen of " + tag + "</a>", results);

            // The chef page shows title and description and loads its menu by posting the id to
            // GetSellerDetail, whose answer holds the meal.
            string chef = b.Get("/Home/ChefDetail/" + id).Body;
            Assert.Contains("<h1>Kitchen of " + tag + "</h1>", chef);
            Assert.Contains("Home food by " + tag, chef);
            Assert.Contains("valbedex.post('/Home/GetSellerDetail', { id: '" + id + "' })", chef);
            Assert.Contains("\"title\":\"" + tag + " Karahi\"", b.Ajax("/Home/GetSellerDetail", ("id", id)).Body);
        }

        [Fact]
        public void ChefSearchKeepsToCountryTwoCategoryDeliveryTimeAndPages()
        {
            string tag = Tag();
            // Sellers a and c are in country 2, city 3, and b is in country 3, city 6.
            var (a, aid) = Seller(tag + "a");
            var (c, cid) = Seller(tag + "c");
            var (u, uid) = Seller(tag + "b", country: 3, city: 6);
            Meal(a, aid, tag + "a Quick", 20, deliveryTime: 20);
            Meal(c, cid, tag + "c Cake", 20, category: 3);
            Meal(u, uid, tag + "b Burger", 20);
            var b = site.Browser();
            Func<string, string[]> chefs = query => Titles(b.Get("/Home/DiscoverChefsResults?term=" + tag + "&" + query).Body, "Kitchen of " + tag);

            // With no country chosen, only a and c are listed; DeliveryTime 30 keeps a, whose meal
            // takes 20 minutes, CategoryID 3 keeps c, and page 2 of size 1 holds c.
            Assert.Equal(new[] { "Kitchen of " + tag + "a", "Kitchen of " + tag + "c" }, chefs(""));
            Assert.Equal(new[] { "Kitchen of " + tag + "a" }, chefs("DeliveryTime=30"));
            Assert.Equal(new[] { "Kitchen of " + tag + "c" }, chefs("CategoryID=3"));
            Assert.Equal(new[] { "Kitchen of " + tag + "c" }, chefs("PageSize=1&pageIndex=2"));
            // The food search returns nothing from the country 3 seller either.
            Assert.Empty(Titles(b.Get("/Home/DiscoverFoodsResults?term=" + tag + "b").Body, tag));

            // SearchByBuyer follows the session's country: with 3 it finds b, with 2 it finds a
            // but not b.
            b.Ajax("/Home/SetCountryData", ("id", "3"));
            Assert.Contains("Kitchen of " + tag + "b", b.Ajax("/Home/SearchByBuyer", ("seller", tag), ("catergoryID", "0"), ("address", ""), ("meal", ""), ("country", "")).Body);
            b.Ajax("/Home/SetCountryData", ("id", "2"));
            string answer = b.Ajax("/Home/SearchByBuyer", ("seller", tag), ("catergoryID", "0"), ("address", ""), ("meal", ""), ("country", "")).Body;
            Assert.Contains("Kitchen of " + tag + "a", answer);
            Assert.DoesNotContain("Kitchen of " + tag + "b", answer);
        }

        [Fact]
        public void SellerSearchAnswersComeFromTheStoredSellersMealsAndDeals()
        {
            string tag = Tag();
            var (s, id) = Seller(tag);
            // A category 2 meal, and a deal made of it.
            string meal = Meal(s, id, tag + " Mandi", 45, category: 2);
            string deal = Deal(s, id, tag + " Mandi Deal", 60, meal);
            var b = site.Browser();
            b.Ajax("/Home/SetCountryData", ("id", "2"));

            // Each answer reaches the seller through a different field: category and meal name
            // with the tag as address, category alone, the full street address, or the latest
            // sellers; an unknown address gives an empty data list.
            Assert.Contains("\"displayTitle\":\"Kitchen of " + tag + "\"", b.Ajax("/Home/SearchByBuyer", ("seller", ""), ("catergoryID", "2"), ("address", tag), ("meal", "Mandi"), ("country", "")).Body);
            Assert.Contains("Kitchen of " + tag, b.Ajax("/Home/SearchByCategory", ("catergoryID", "2")).Body);
            Assert.Contains("Kitchen of " + tag, b.Ajax("/Home/PostSearchByAddress", ("address", "1 " + tag + " Street")).Body);
            Assert.Equal("{\"data\":[]}", b.Ajax("/Home/PostSearchByAddress", ("address", tag + " nowhere")).Body);
            Assert.Contains("Kitchen of " + tag, b.Ajax("/Home/GetLatestSellers", ("country", "")).Body);

            // The detail answers carry the stored rows: the seller with its meal, the meal at
            // price 45, and the deal with its one meal in dealItemList.
            string detail = b.Ajax("/Home/GetSellerDetail", ("id", id)).Body;
            Assert.Contains("\"profileID\":" + id + ",", detail);
            Assert.Contains("\"title\":\"" + tag + " Mandi\"", detail);
            string mealAnswer = b.Ajax("/Home/GetMealDetail", ("id", meal)).Body;
            Assert.Contains("\"title\":\"" + tag + " Mandi\"", mealAnswer);
            Assert.Contains("\"price\":45", mealAnswer);
            string dealAnswer = b.Ajax("/Home/GetDealDetail", ("id", deal)).Body;
            Assert.Contains("\"title\":\"" + tag + " Mandi Deal\"", dealAnswer);
            Assert.Contains("\"dealItemList\":[{\"itemID\":", dealAnswer);
            Assert.Contains("\"mealID\":" + meal + ",\"title\":\"" + tag + " Mandi\"", dealAnswer);
        }

        [Fact]
        public void FeaturedSellersAreTheApprovedOnesOfTheDateAndPopularOnesRankByOrders()
        {
            string tag = Tag();
            // Both sellers live in country 1, which the browser chooses before asking.
            var (f, fid) = Seller(tag + "f", country: 1, city: 1);
            var (p, pid) = Seller(tag + "p", country: 1, city: 1);
            // A feature request running from yesterday to five days ahead; until it is approved,
            // the seller is not featured today.
            f.Ajax("/Seller/AddFeatureRequest", ("profileID", fid), ("startDate", DateTime.Now.AddDays(-1).Ticks.ToString()),
                ("endDate", DateTime.Now.AddDays(5).Ticks.ToString()), ("note", "feature me"), ("amount", "50"));
            var b = site.Browser();
            b.Ajax("/Home/SetCountryData", ("id", "1"));
            Func<int, string> featured = days => b.Ajax("/Home/GetFeaturedSellers", ("dateTimeTick", DateTime.Now.AddDays(days).Ticks.ToString()), ("country", "")).Body;
            Assert.DoesNotContain(tag, featured(0));

            string request = site.Sql("select featureRequestID from FeatureRequest where profileID = " + fid);
            var admin = site.Browser();
            admin.SignInAdmin();
            // Status 2 approves it: the seller is featured today but not ten days on, past the end
            // date, and the other seller never is.
            Assert.Contains("\"1\"", admin.Ajax("/AdminFeatureUser/MarkStatus", ("requestID", request), ("statusID", "2")).Body);
            Assert.Contains("Kitchen of " + tag + "f", featured(0));
            Assert.DoesNotContain(tag, featured(10));
            Assert.DoesNotContain("Kitchen of " + tag + "p", featured(0));

            // Two orders at status 5 for seller p; the popular list must show p, and ahead of f if
            // f is listed at all.
            site.Sql("insert into Orders (sellerProfileID, orderStatusID) values (" + pid + ", 5), (" + pid + ", 5)");
            string popular = b.Ajax("/Home/GetPopularSellers", ("country", "")).Body;
            int ranked = popular.IndexOf("Kitchen of " + tag + "p"), unranked = popular.IndexOf("Kitchen of " + tag + "f");
            Assert.True(ranked > 0 && (unranked < 0 || ranked < unranked));
        }

        [Fact]
        public void UnknownCountryChefMealAndDealGiveEmptyAnswers()
        {
            var b = site.Browser();
            // An unknown country answers countryID 0 with no country note, and unknown chef, meal
            // and deal ids give a not-found text or empty values.
            Assert.Contains("\"countryID\":0", b.Ajax("/Home/SetCountryData", ("id", "999")).Body);
            Assert.DoesNotContain("prices in", b.Get("/Home/Index").Body);
            Assert.Contains("This chef was not found.", b.Get("/Home/ChefDetail/999999").Body);
            Assert.Contains("{\"value\":{\"profileID\":0,", b.Ajax("/Home/GetSellerDetail", ("id", "999999")).Body);
            Assert.Contains("\"meals\":[]", b.Ajax("/Home/GetSellerDetail", ("id", "999999")).Body);
            Assert.Contains("{\"value\":{\"mealID\":null,", b.Ajax("/Home/GetMealDetail", ("id", "999999")).Body);
            Assert.Contains("{\"value\":{\"dealID\":null,", b.Ajax("/Home/GetDealDetail", ("id", "999999")).Body);
            Assert.Contains("Foods (0)", b.Get("/Home/MainSearchResults?term=" + Tag()).Body);
        }

        [Fact]
        public void PackagesListTheActivePackagesOfTheType()
        {
            string tag = Tag();
            var (s, id) = Seller(tag);
            // A weekly package at 90 and a monthly one at 300.
            Package(s, id, tag + " Lunch Week", 1, 90);
            Package(s, id, tag + " Dinner Month", 2, 300);
            var b = site.Browser();

            // The package page names its type and frames the result list of that type with ten to
            // a page.
            Assert.Contains("<h1>Monthly packages</h1>", b.Get("/Home/Packages?PackageType=2").Body);
            Assert.Contains("src=\"/Home/PackageResult?PackageType=1&amp;PageSize=10\"", b.Get("/Home/Packages?PackageType=1").Body);
            string weekly = b.Get("/Home/PackageResult?PackageType=1&term=" + tag).Body;
            Assert.Contains("Packages (1)", weekly);
            // A result names the package and links it to its kitchen.
            Assert.Contains("<strong>" + tag + " Lunch Week</strong> by <a href=\"/Home/ChefDetail/" + id + "\" target=\"_top\">Kitchen of " + tag + "</a>", weekly);
            Assert.Contains("<strong>" + tag + " Dinner Month</strong>", b.Get("/Home/PackageResult?PackageType=2&term=" + tag).Body);

            // Switching the seller off empties the weekly list, and switching it on restores it.
            var admin = SellerSwitchedOff(id);
            Assert.Contains("Packages (0)", b.Get("/Home/PackageResult?PackageType=1&term=" + tag).Body);
            admin.Ajax("/AdminSeller/MarkActiveSeller", ("id", id), ("isActive", "true"));
            Assert.Contains("Packages (1)", b.Get("/Home/PackageResult?PackageType=1&term=" + tag).Body);
        }

        [Fact]
        public void PackageSearchFiltersByPriceAndPages()
        {
            string tag = Tag();
            var (s, id) = Seller(tag);
            // Weekly packages at 50 and 150: StartPrice 100 keeps Large, EndPrice 60 keeps Small,
            // and an EndPrice that is not a number is ignored.
            Package(s, id, tag + " Small", 1, 50);
            Package(s, id, tag + " Large", 1, 150);
            var b = site.Browser();
            Func<string, string> results = query => b.Get("/Home/PackageResult?PackageType=1&term=" + tag + "&" + query).Body;

            Assert.Contains("Packages (2)", results(""));
            Assert.Contains("Packages (1)", results("StartPrice=100"));
            Assert.Contains(tag + " Large", results("StartPrice=100"));
            Assert.Contains(tag + " Small", results("EndPrice=60"));
            Assert.DoesNotContain(tag + " Large", results("EndPrice=60"));
            Assert.Contains("Packages (2)", results("EndPrice=abc"));
            // With one to a page, page 2 holds Small, so Large comes first.
            string second = results("PageSize=1&pageIndex=2");
            Assert.Contains(tag + " Small", second);
            Assert.DoesNotContain(tag + " Large", second);
        }

        [Fact]
        public void ContactUsStoresTheQueryAndWritesBothMails()
        {
            string tag = Tag();
            string email = tag + "@visitor.ex";
            var b = site.Browser();
            Assert.Contains("action=\"/Home/SendContactUsEmail\"", b.Get("/Home/ContactUs").Body);
            // The answer is the new contactUsID, and the stored row keeps the query at status 1.
            string id = b.Ajax("/Home/SendContactUsEmail", ("name", "Omar " + tag), ("email", email), ("phone", "0551112222"),
                ("Address", "5 Palm Street"), ("query", "Do you deliver " + tag + "?")).Body;
            Assert.Equal("Omar " + tag + "|" + email + "|Do you deliver " + tag + "?|1", site.Sql("select name, email, query, statusID from ContactUs where contactUsID = " + id));

            // Two mails go out: the query with its phone to the support address, and a single
            // reply addressing the visitor by name.
            string support = site.MailsTo("support@homefood.example").Single(m => m.Contains("Do you deliver " + tag + "?"));
            Assert.Contains("Subject: Application Client Query : Contact-us", support);
            Assert.Contains("Phone: 0551112222", support);
            string back = Assert.Single(site.MailsTo(email));
            Assert.Contains("Subject: We got it", back);
            Assert.Contains("Dear Omar " + tag + ",", back);

            // The administrator's contact grid finds the query by the tag.
            var admin = site.Browser();
            admin.SignInAdmin();
            string grid = admin.Ajax("/AdminContactUs/GetAllContactUsQueries", ("draw", "1"), ("start", "0"), ("length", "10"), ("search[value]", tag),
                ("order[0][column]", "0"), ("order[0][dir]", "asc"), ("columns[0][data]", "contactUsID")).Body;
            Assert.Contains("\"recordsFiltered\":1,", grid);
            Assert.Contains("\"contactUsID\":" + id + ",", grid);
        }

        [Fact]
        public void NewsletterStoresTheAddressOnceAndRefusesItAgain()
        {
            string email = Tag() + "@news.ex";
            var b = site.Browser();
            // The first subscription answers the stored SubscriptionID.
            var first = b.Get("/Home/Subscribe?Email=" + email);
            Assert.Equal(200, first.Status);
            Assert.Equal(first.Body, site.Sql("select SubscriptionID from SubscriptionEmail where email = '" + email + "'"));

            // The same address in capitals is refused with 400, and the table still holds one row
            // when compared without case.
            var again = b.Get("/Home/Subscribe?Email=" + email.ToUpper());
            Assert.Equal(400, again.Status);
            Assert.Contains("your email already subscribed.", again.Body);
            Assert.Equal("1", site.Sql("select count(*) from SubscriptionEmail where email = '" + email + "' collate nocase"));
        }
    }
}
