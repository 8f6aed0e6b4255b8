/*
 * Drives a seller's meals, deals and packages end to end over HTTP. Each test signs up a fresh
 * seller with Seller and posts the seller forms and grid endpoints through a Browser. It then
 * checks the outcome three ways: response bodies, rows read back with site.Sql (columns joined by
 * '|'), and files under the site path. Unique suffixes keep emails, titles and search terms apart,
 * because every test shares one site and database through the fixture. A second seller, a
 * signed-out browser and unknown ids show that writes on someone else's records are refused and
 * leave stored rows unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ValbeDex.Tests
{
    /// <summary>A seller's meals, deals and packages, through the site as the seller's pages use it.</summary>
    [Collection("Site")]
    public class SellerCatalogueTests
    {
        /// <summary>
        /// Decoded once from base64 and sent as the body of every upload here. The same bytes also
        /// go out under a .txt name, so a refused upload there turns on the file name, not the
        /// content.
        /// </summary>
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAADCAIAAAA7ljmRAAAAEElEQVR42mM4Y8wARww4OQDyzQv1lnI54gAAAABJRU5ErkJggg==");
        /// <summary>
        /// Shared across the collection, so rows and uploads from one test stay visible to the
        /// others; assertions scope themselves by profileID, mealID or a Unique suffix.
        /// </summary>
        readonly SiteFixture site;

        /// <summary>
        /// xUnit hands in the SiteFixture shared by the "Site" collection; nothing here disposes
        /// it.
        /// </summary>
        public SellerCatalogueTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// A GUID in "N" format is 32 hex digits with no hyphens; the first 10 are enough to keep
        /// emails, titles and search terms apart between tests and runs.
        /// </summary>
        static string Unique() => Guid.NewGuid().ToString("N").Substring(0, 10);

        /// <summary>A new seller, signed up and in, registered (which makes the seller active), who has opened the dashboard (which keeps the folder in the session).</summary>
        Browser Seller(out int profileID)
        {
            // The email must be new on each call, because Join registers a fresh account; a
            // repeated address would not give a new profile.
            string email = "chef" + Unique() + "@catalogue.test";
            var browser = site.Browser();
            // Join answers with the new profile id as the whole body, so int.Parse fails the test
            // if sign-up returns anything else.
            profileID = int.Parse(browser.Join(email, "chef", "Pass@123", true).Body);
            // Logging in must echo the same profile id, which proves the session now belongs to
            // this seller before the registration post.
            Assert.Equal(profileID.ToString(), browser.ClientLogin(email, "Pass@123").Body);
            // isEditProfile false and addressID 0 make this a first registration; the body must be
            // exactly "true".
            Assert.Equal("true", browser.Ajax("/Seller/SaveSellerPersonalInfo", ("profileID", profileID.ToString()), ("isEditProfile", "false"), ("address.addressID", "0"),
                ("User.isSeller", "true"), ("User.email", email), ("address.address", "1 Chef Street"), ("address.countryID", "2"), ("address.cityID", "3")).Body);
            // Opening the dashboard is the step that puts the seller's folder into the session;
            // folder-based pages and uploads in the tests rely on it having run.
            Assert.Equal(200, browser.Get("/Seller/Dashboard").Status);
            return browser;
        }

        /// <summary>
        /// CreateFoodItem with mealID 0 creates a new meal and replies with its id. Two "category"
        /// pairs are posted on purpose, so the form receives a repeated field; the update test
        /// later checks which category is stored.
        /// </summary>
        static int NewMeal(Browser seller, int profileID, string title, string description = "home made")
        {
            var page = seller.Ajax("/Seller/CreateFoodItem", ("mealID", "0"), ("profileID", profileID.ToString()), ("title", title),
                ("description", description), ("price", "12.5"), ("deliveryTime", "40"), ("mealTypeID", "2"), ("category", "1"), ("category", "2"));
            Assert.Equal(200, page.Status);
            return int.Parse(page.Body);
        }

        /// <summary>
        /// Builds a server-side grid request. start and length pick the page, search[value]
        /// filters, and orderColumn is an index into fields, which become columns[i][data].
        /// Example: Grid(0, 2, "", 1, "asc", "mealID", "title", "description") asks for the first
        /// two rows sorted by title ascending.
        /// </summary>
        static (string, string)[] Grid(int start, int length, string search, int orderColumn, string dir, params string[] fields)
        {
            var form = new List<(string, string)> { ("draw", "1"), ("start", start.ToString()), ("length", length.ToString()), ("search[value]", search),
                ("order[0][column]", orderColumn.ToString()), ("order[0][dir]", dir) };
            // The Select overload with an index numbers the columns 0, 1, 2 in the order the field
            // names were passed, which is what the order index refers to.
            form.AddRange(fields.Select((f, i) => ("columns[" + i + "][data]", f)));
            return form.ToArray();
        }

        /// <summary>
        /// Collects every "title":"…" value in the order it appears in the body, so the list order
        /// is the grid's row order.
        /// </summary>
        static List<string> Titles(Page page) => Regex.Matches(page.Body, "\"title\":\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToList();

        /// <summary>
        /// Reads recordsFiltered, the row count after search, not the page length; e.g. three meals
        /// paged two at a time still give 3.
        /// </summary>
        static int Filtered(Page page) => int.Parse(Regex.Match(page.Body, "\"recordsFiltered\":(\\d+)").Groups[1].Value);

        /// <summary>
        /// FolderID is read straight from the Seller row, so uploads and page markup can be checked
        /// against what the database holds.
        /// </summary>
        string FolderOf(int profileID) => site.Sql("select FolderID from Seller where profileID = " + profileID);

        [Fact]
        public void SellerCreatesAMealWithAPictureAndBuyersFindIt()
        {
            var seller = Seller(out int profileID);
            string u = Unique(), folder = FolderOf(profileID);
            // The create page must carry the session folder as a form value, which only holds
            // because Seller opened the dashboard.
            Assert.Contains("value=\"" + folder + "\"", seller.Get("/Seller/CreateFoodItem").Body);

            int mealID = NewMeal(seller, profileID, "Karahi " + u);
            // The posted name contains a space; the stored name must still end in "mydish.png", so
            // the space is dropped and anything before it is left unchecked.
            Assert.Equal("true", seller.Upload("/Seller/UploadMealGallery", "files", "my dish.png", Png,
                ("FolderID", folder), ("SellerID", profileID.ToString()), ("MealID", mealID.ToString())).Body);
            string file = site.Sql("select filename from Gallery where mealID = " + mealID);
            Assert.EndsWith("mydish.png", file);
            // One upload must leave three files on disk: the original at the folder root plus the
            // thumb-60 and thumb-200 copies, all under the same stored name.
            foreach (string sub in new[] { "", "thumb-60/", "thumb-200/" })
                Assert.True(File.Exists(Path.Combine(site.SitePath, "uploads/Product/" + folder + "/" + sub + file)), sub + file);

            Assert.Contains(file, seller.Get("/Seller/GetMealGallery/" + mealID).Body);
            string edit = seller.Get("/Seller/EditFoodItem/" + mealID).Body;
            Assert.Contains("value=\"Karahi " + u + "\"", edit);
            Assert.Contains("/Uploads/Product/" + folder + "/thumb-60/" + file, edit);
            // A fresh, signed-out browser searches by the unique suffix, so a hit means the new
            // meal is public without further steps.
            Assert.Contains("Karahi " + u, site.Browser().Get("/Home/DiscoverFoodsResults?term=" + u).Body);
        }

        [Fact]
        public void MealFormUpdatesAndRefusesOtherFiles()
        {
            var seller = Seller(out int profileID);
            string u = Unique();
            int mealID = NewMeal(seller, profileID, "Daal " + u);
            // Posting the existing mealID updates instead of inserting, and the reply is that same
            // id.
            var update = seller.Ajax("/Seller/CreateFoodItem", ("mealID", mealID.ToString()), ("profileID", profileID.ToString()), ("title", "Daal fry " + u),
                ("description", "lentils"), ("price", "7"), ("deliveryTime", "20"), ("mealTypeID", "3"), ("category", "3"));
            Assert.Equal(mealID.ToString(), update.Body);
            // The count of 1 proves no second meal was created. Category 3 replaces the two
            // categories sent at creation, and mealTypeID becomes 3.
            Assert.Equal("Daal fry " + u + "|7|3|3|1", site.Sql("select title, price, category, mealTypeID, count(*) from Meal where profileID = " + profileID));

            // The reply is still "true", so refusal is silent; only the Gallery count below shows
            // the file was not stored.
            Assert.Equal("true", seller.Upload("/Seller/UploadMealGallery", "files", "notes.txt", Png,
                ("FolderID", FolderOf(profileID)), ("SellerID", profileID.ToString()), ("MealID", mealID.ToString())).Body);
            Assert.Equal("0", site.Sql("select count(*) from Gallery where mealID = " + mealID));
        }

        [Fact]
        public void MealGridPagesSearchesAndSortsTheSellersOwnMeals()
        {
            var seller = Seller(out int profileID);
            string u = Unique();
            // Titles sort A, B, C while descriptions sort the other way (z, y, x), so sorting by
            // column 1 and by column 2 give different orders.
            NewMeal(seller, profileID, "A pulao " + u, "z rice");
            NewMeal(seller, profileID, "B kebab " + u, "y grill");
            NewMeal(seller, profileID, "C halwa " + u, "x sweet rice");
            string[] fields = { "mealID", "title", "description" };

            var first = seller.Ajax("/Seller/GetMealItems", Grid(0, 2, "", 1, "asc", fields));
            Assert.Equal(3, Filtered(first));
            Assert.Equal(new[] { "A pulao " + u, "B kebab " + u }, Titles(first));
            // start 2 with length 2 leaves only the third title; Filtered would still be 3.
            Assert.Equal(new[] { "C halwa " + u }, Titles(seller.Ajax("/Seller/GetMealItems", Grid(2, 2, "", 1, "asc", fields))));
            // Order column 2 is description: "x sweet rice" (C halwa) comes before "y grill" (B
            // kebab), and the page stops at two rows.
            Assert.Equal(new[] { "C halwa " + u, "B kebab " + u }, Titles(seller.Ajax("/Seller/GetMealItems", Grid(0, 2, "", 2, "asc", fields))));

            // "rice" matches the descriptions "z rice" and "x sweet rice" but not "y grill", so 2
            // rows remain; descending by title puts C halwa before A pulao.
            var search = seller.Ajax("/Seller/GetMealItems", Grid(0, 10, "rice", 1, "desc", fields));
            Assert.Equal(2, Filtered(search));
            Assert.Equal(new[] { "C halwa " + u, "A pulao " + u }, Titles(search));
            Assert.Equal(0, Filtered(seller.Ajax("/Seller/GetMealItems", Grid(0, 10, "no such " + u, 1, "asc", fields))));
        }

        [Fact]
        public void QuickMealFormSavesGalleryAndTypesAndMarksDecideWhatBuyersSee()
        {
            var seller = Seller(out int profileID);
            string u = Unique();
            // The gallery entry flagged isDeleted true is not stored, and the comma list "2,3" in
            // mealTypeID becomes one MealItemTypes row per type.
            Assert.Contains("{\"data\":\"1\"}", seller.Ajax("/Seller/AddNewMeal", ("mealID", "0"), ("profileID", profileID.ToString()), ("title", "Nihari " + u),
                ("description", "slow beef"), ("price", "15"), ("deliveryTime", "60"), ("category", "1"), ("subCategoryID", "1"), ("mealTypeID", "2,3"),
                ("gallery[0].filename", "n1.png"), ("gallery[0].title", "N1"), ("gallery[0].isDeleted", "false"),
                ("gallery[1].filename", "n2.png"), ("gallery[1].isDeleted", "true")).Body);
            string mealID = site.Sql("select mealID from Meal where title = 'Nihari " + u + "'");
            Assert.Equal("n1.png", site.Sql("select group_concat(filename) from Gallery where mealID = " + mealID));
            // The inner query orders by typeID before group_concat, so the joined text does not
            // depend on insert order.
            Assert.Equal("2,3", site.Sql("select group_concat(typeID) from (select typeID from MealItemTypes where mealID = " + mealID + " order by typeID)"));
            Assert.Contains("\"title\":\"Nihari " + u + "\"", seller.Ajax("/Seller/GetMeal", ("id", mealID)).Body);
            Assert.Contains("name=\"mealID\" value=\"" + mealID + "\"", seller.Get("/Seller/AddEditMeal/" + mealID).Body);
            // An unknown id still returns a meal object, but with a null mealID, rather than an
            // error.
            Assert.Contains("\"mealID\":null", seller.Ajax("/Seller/GetMeal", ("id", "999999")).Body);

            var buyer = site.Browser();
            Assert.Contains("Nihari " + u, buyer.Get("/Home/DiscoverFoodsResults?term=" + u).Body);
            // Marking inactive answers "1" and takes the meal out of the public search straight
            // away.
            Assert.Contains("\"1\"", seller.Ajax("/Seller/MarkActiveMeal", ("id", mealID), ("isActive", "false")).Body);
            Assert.DoesNotContain("Nihari " + u, buyer.Get("/Home/DiscoverFoodsResults?term=" + u).Body);
            Assert.Contains("\"1\"", seller.Ajax("/Seller/MarkFeatureMeal", ("id", mealID), ("isActive", "true")).Body);
            Assert.Contains("\"1\"", seller.Ajax("/Seller/MarkSpecialityMeal", ("id", mealID), ("isActive", "true")).Body);
            // Order of columns is isActive, isFeature, isSpeciality; the feature and speciality
            // marks stick while the meal stays inactive.
            Assert.Equal("0|1|1", site.Sql("select isActive, isFeature, isSpeciality from Meal where mealID = " + mealID));
            // An id with no meal answers "0", the same shape as a refusal.
            Assert.Contains("\"0\"", seller.Ajax("/Seller/MarkActiveMeal", ("id", "999999"), ("isActive", "true")).Body);

            string galleryID = site.Sql("select galleryID from Gallery where mealID = " + mealID);
            var other = Seller(out int otherID);
            // The second seller posts the first seller's mealID with its own profileID; the "0"
            // reply and the unchanged row checked below show the meal is not taken over.
            Assert.Contains("\"0\"", other.Ajax("/Seller/AddNewMeal", ("mealID", mealID), ("profileID", otherID.ToString()), ("title", "Stolen")).Body);
            Assert.Contains("\"0\"", other.Ajax("/Seller/MarkSpecialityMeal", ("id", mealID), ("isActive", "false")).Body);
            // Without a profileID the other seller gets 401. The signed-out request on the next
            // line gets the same status even though it names the real owner.
            Assert.Equal(401, other.Ajax("/Seller/CreateFoodItem", ("mealID", mealID), ("title", "Stolen")).Status);
            Assert.Equal(401, site.Browser().Ajax("/Seller/CreateFoodItem", ("mealID", mealID), ("profileID", profileID.ToString()), ("title", "Stolen")).Status);
            Assert.Equal("false", other.Ajax("/Seller/RemoveMealFileFromServer", ("id", galleryID)).Body);
            Assert.Equal("false", other.Ajax("/Seller/DeleteMeal", ("id", mealID)).Body);
            // The title, the speciality mark set earlier, the meal's isDeleted of 0 and the
            // gallery row's isDeleted of 0 together show none of the other seller's writes landed.
            Assert.Equal("Nihari " + u + "|1|0|0", site.Sql("select title, isSpeciality, isDeleted, (select isDeleted from Gallery where galleryID = " + galleryID + ") from Meal where mealID = " + mealID));
            // A database trigger aborts inserts with this exact title, so AddNewMeal hits a
            // failing insert; the error text has to reach the reply body.
            site.Sql("create trigger refuse" + u + " before insert on Meal when new.title = 'Refused " + u + "' begin select raise(abort, 'meal refused'); end");
            Assert.Contains("meal refused", seller.Ajax("/Seller/AddNewMeal", ("mealID", "0"), ("title", "Refused " + u)).Body);
            // Dropped at once so the trigger cannot affect later tests that share the database.
            site.Sql("drop trigger refuse" + u);
            // The owner can remove the file the other seller could not; afterwards the gallery
            // lists as an empty JSON array.
            Assert.Equal("true", seller.Ajax("/Seller/RemoveMealFileFromServer", ("id", galleryID)).Body);
            Assert.Equal("[]", seller.Get("/Seller/GetMealGallery/" + mealID).Body);
            Assert.Equal("true", seller.Ajax("/Seller/DeleteMeal", ("id", mealID)).Body);
            Assert.Equal("false", seller.Ajax("/Seller/DeleteMeal", ("id", "999999")).Body);
            // The seller had only this meal, so after the delete the grid filters to zero rows;
            // deleted meals drop out of the seller's own list.
            Assert.Equal(0, Filtered(seller.Ajax("/Seller/GetMealItems", Grid(0, 10, "", 1, "asc", "title"))));
        }

        [Fact]
        public void SellerMakesADealOfTheDayFromMealsAndBuyersFindIt()
        {
            var seller = Seller(out int profileID);
            string u = Unique();
            int karahi = NewMeal(seller, profileID, "Karahi " + u), naan = NewMeal(seller, profileID, "Naan " + u);
            // The deal form lists the seller's meals as "id: title" choices.
            Assert.Contains(naan + ": Naan " + u, seller.Get("/Seller/AddEditDeal").Body);

            // MealItemIds ends with a comma and isDealOftheDay is sent twice (true, then false).
            // The checks below show the empty tail item adds no row and the deal is stored as deal
            // of the day.
            var save = seller.Ajax("/Seller/CreateFoodDeal", ("dealID", "0"), ("profileID", profileID.ToString()), ("title", "Feast " + u),
                ("description", "for four"), ("price", "20"), ("deliveryTime", "50"), ("category", "1"), ("MealItemIds", karahi + "," + naan + ","),
                ("isDealOftheDay", "true"), ("isDealOftheDay", "false"));
            int dealID = int.Parse(save.Body);
            // Ordering by itemID shows the DealItem rows keep the order the ids were posted.
            Assert.Equal(karahi + "," + naan, site.Sql("select group_concat(mealID) from (select mealID from DealItem where dealID = " + dealID + " order by itemID)"));
            // The query spans the whole Deal table, so it passes only while this deal is the one
            // row with the flag set.
            Assert.Equal(dealID.ToString(), site.Sql("select group_concat(dealID) from Deal where isDealOftheDay = 1"));

            string edit = seller.Get("/Seller/AddEditDeal/" + dealID).Body;
            Assert.Contains("value=\"Feast " + u + "\"", edit);
            // The edit page writes MealItemIds back exactly as posted, trailing comma included.
            Assert.Contains("name=\"MealItemIds\" value=\"" + karahi + "," + naan + ",\"", edit);
            Assert.Contains("Feast " + u, site.Browser().Get("/Home/DiscoverFoodsResults?term=" + u).Body);

            // No FolderID is posted, yet the thumb-200 copy must land under the seller's folder
            // from the Seller row.
            Assert.Equal("true", seller.Upload("/Seller/UploadDealGallery", "files", "feast.png", Png, ("SellerID", profileID.ToString()), ("DealID", dealID.ToString())).Body);
            string file = site.Sql("select filename from Gallery where dealID = " + dealID);
            Assert.True(File.Exists(Path.Combine(site.SitePath, "uploads/Product/" + FolderOf(profileID) + "/thumb-200/" + file)));
            Assert.Contains(file, seller.Get("/Seller/GetDealGallery/" + dealID).Body);
        }

        [Fact]
        public void DealFormsReplaceItemsAndRefuseMealNumbersThatAreNotNumbers()
        {
            var seller = Seller(out int profileID);
            string u = Unique(), p = profileID.ToString();
            int rice = NewMeal(seller, profileID, "Rice " + u), curry = NewMeal(seller, profileID, "Curry " + u);
            // AddEditDeal1 is a second deal form and lists meals the same "id: title" way.
            Assert.Contains(curry + ": Curry " + u, seller.Get("/Seller/AddEditDeal1").Body);

            // CreateDeal replies "1" rather than the new id, so the id is looked up by title next.
            Assert.Equal("1", seller.Ajax("/Seller/CreateDeal", ("dealID", "0"), ("profileID", p), ("title", "Box " + u), ("price", "8"),
                ("MealItemIds", rice + "," + curry), ("isDealOftheDay", "false")).Body);
            string dealID = site.Sql("select dealID from Deal where title = 'Box " + u + "'");
            // Create, posted with an existing dealID, replaces the deal's items rather than adding
            // to them: only curry remains, and the price becomes 9.
            Assert.Equal("1", seller.Ajax("/Seller/Create", ("dealID", dealID), ("profileID", p), ("title", "Box " + u), ("price", "9"), ("MealItemIds", curry.ToString())).Body);
            Assert.Equal(curry + "|9", site.Sql("select group_concat(i.mealID), d.price from Deal d join DealItem i on i.dealID = d.dealID where d.dealID = " + dealID));
            var items = seller.Ajax("/Seller/GetDealItemByID", ("id", dealID)).Body;
            Assert.Contains("\"title\":\"Curry " + u + "\"", items);
            Assert.DoesNotContain("Rice " + u, items);

            // Non-numeric meal ids give an empty body from CreateDeal. CreateFoodDeal answers 400
            // for the same kind of input, and neither stores a deal.
            Assert.Equal("", seller.Ajax("/Seller/CreateDeal", ("dealID", "0"), ("profileID", p), ("title", "Broken " + u), ("MealItemIds", "one,two")).Body);
            Assert.Equal(400, seller.Ajax("/Seller/CreateFoodDeal", ("dealID", dealID), ("profileID", p), ("title", "Box " + u), ("MealItemIds", "x")).Status);
            Assert.Equal("0", site.Sql("select count(*) from Deal where title = 'Broken " + u + "'"));
            // An unknown deal id returns an object with a null dealID, like GetMeal.
            Assert.Contains("\"dealID\":null", seller.Ajax("/Seller/GetDeal", ("id", "999999")).Body);
        }

        [Fact]
        public void DealGridAndMarksDecideWhatBuyersSee()
        {
            var seller = Seller(out int profileID);
            string u = Unique();
            int meal = NewMeal(seller, profileID, "Meal " + u);
            // All three deals share one meal and price. Only Beta's description is "spicy", so the
            // search further down can match one row.
            foreach (string t in new[] { "Alpha", "Beta", "Gamma" })
                seller.Ajax("/Seller/CreateFoodDeal", ("dealID", "0"), ("profileID", profileID.ToString()), ("title", t + " " + u), ("description", t == "Beta" ? "spicy" : "mild"),
                    ("price", "5"), ("MealItemIds", meal.ToString()), ("isDealOftheDay", "false"));
            string[] fields = { "dealID", "title", "description" };
            // Titles descending are Gamma, Beta, Alpha; start 2 skips two, leaving Alpha, while
            // recordsFiltered still counts 3.
            var page = seller.Ajax("/Seller/GetDealItems", Grid(2, 2, "", 1, "desc", fields));
            Assert.Equal(3, Filtered(page));
            Assert.Equal(new[] { "Alpha " + u }, Titles(page));
            Assert.Equal(new[] { "Beta " + u }, Titles(seller.Ajax("/Seller/GetDealItems", Grid(0, 10, "spicy", 1, "asc", fields))));

            string beta = site.Sql("select dealID from Deal where title = 'Beta " + u + "'"), gamma = site.Sql("select dealID from Deal where title = 'Gamma " + u + "'");
            var buyer = site.Browser();
            Assert.Contains("Beta " + u, buyer.Get("/Home/DiscoverFoodsResults?term=" + u).Body);
            // Deactivating answers "1". An unknown id on the next line answers "0".
            Assert.Contains("\"1\"", seller.Ajax("/Seller/MarkActiveDeal", ("id", beta), ("isActive", "false")).Body);
            Assert.Contains("\"0\"", seller.Ajax("/Seller/MarkActiveDeal", ("id", "999999"), ("isActive", "false")).Body);
            // Deleting answers "true" for the seller's own deal and "false" for an id with no
            // deal.
            Assert.Equal("true", seller.Ajax("/Seller/DeleteDeal", ("id", gamma)).Body);
            Assert.Equal("false", seller.Ajax("/Seller/DeleteDeal", ("id", "999999")).Body);
            var other = Seller(out int otherID);
            // Both save paths give an empty body to a seller posting another seller's dealID.
            foreach (string path in new[] { "/Seller/Create", "/Seller/CreateDeal" })
                Assert.Equal("", other.Ajax(path, ("dealID", beta), ("profileID", otherID.ToString()), ("title", "Stolen")).Body);
            Assert.Equal(401, site.Browser().Ajax("/Seller/CreateFoodDeal", ("dealID", beta), ("title", "Stolen"), ("MealItemIds", "")).Status);
            Assert.Contains("\"0\"", other.Ajax("/Seller/MarkActiveDeal", ("id", beta), ("isActive", "true")).Body);
            Assert.Equal("false", other.Ajax("/Seller/DeleteDeal", ("id", beta)).Body);
            // After the other seller's attempts, Beta keeps its title, the isActive 0 its owner
            // set, and isDeleted 0.
            Assert.Equal("Beta " + u + "|0|0", site.Sql("select title, isActive, isDeleted from Deal where dealID = " + beta));
            // Adds a second sort key (description ascending) after title descending, so the grids
            // must accept more than one order entry.
            var two = Grid(0, 10, "", 1, "desc", fields).Concat(new[] { ("order[1][column]", "2"), ("order[1][dir]", "asc") }).ToArray();
            // Beta stays in the seller's deal grid though inactive and Gamma drops out as deleted,
            // giving 2. The meal grid with the same form holds just the one meal.
            Assert.Equal(2, Filtered(seller.Ajax("/Seller/GetDealItems", two)));
            Assert.Equal(1, Filtered(seller.Ajax("/Seller/GetMealItems", two)));
            // Buyers see only active, undeleted deals: Alpha stays, inactive Beta and deleted
            // Gamma are hidden.
            string found = buyer.Get("/Home/DiscoverFoodsResults?term=" + u).Body;
            Assert.Contains("Alpha " + u, found);
            Assert.DoesNotContain("Beta " + u, found);
            Assert.DoesNotContain("Gamma " + u, found);
            Assert.Equal(new[] { "Beta " + u, "Alpha " + u }, Titles(seller.Ajax("/Seller/GetDealItems", Grid(0, 10, "", 1, "desc", fields))));

            seller.Upload("/Seller/UploadDealGallery", "files", "x.png", Png, ("SellerID", profileID.ToString()), ("DealID", beta));
            // The gallery id is read from the database each time; the other seller's remove
            // returns "false" and leaves the file for the owner to remove.
            Assert.Equal("false", other.Ajax("/Seller/RemoveDealFileFromServer", ("id", site.Sql("select galleryID from Gallery where dealID = " + beta))).Body);
            Assert.Equal("true", seller.Ajax("/Seller/RemoveDealFileFromServer", ("id", site.Sql("select galleryID from Gallery where dealID = " + beta))).Body);
            Assert.Equal("[]", seller.Get("/Seller/GetDealGallery/" + beta).Body);
        }

        /// <summary>
        /// Builds a package form with 7 days × 5 meal times of prefix[i].MealTime{t}array fields.
        /// Each field takes its value from days if the name matches exactly, else the empty string.
        /// Example: ("packageDetails[0].MealTime1array", "11,12") fills day 0, time 1, and the
        /// other 34 fields stay empty. Package.isActive is posted twice, true then false.
        /// </summary>
        static (string, string)[] PackageForm(int profileID, string type, string title, string prefix, params (string name, string value)[] days)
        {
            var form = new List<(string, string)> { ("SellerID", profileID.ToString()), ("Package.PackageID", "0"), ("Package.SellerID", profileID.ToString()),
                ("Package.PackageType", type), ("Package.title", title), ("Package.price", "40"), ("Package.isActive", "true"), ("Package.isActive", "false") };
            for (int i = 0; i < 7; i++)
                for (int t = 1; t <= 5; t++)
                {
                    string name = prefix + "[" + i + "].MealTime" + t + "array";
                    // FirstOrDefault yields null when no entry matches, and ?? turns that into "",
                    // so every field is always posted.
                    form.Add((name, days.Where(d => d.name == name).Select(d => d.value).FirstOrDefault() ?? ""));
                }
            return form.ToArray();
        }

        [Fact]
        public void SellerSavesAWeeklyPackageAndReopensIt()
        {
            var seller = Seller(out int profileID);
            string u = Unique();
            var save = seller.Ajax("/Seller/SaveWeeklyPackage", PackageForm(profileID, "1", "Office week " + u, "packageDetails",
                ("packageDetails[0].MealTime1array", "11,12"), ("packageDetails[6].MealTime5array", "13")));
            string packageID = save.Body;
            // Seven rows, one per day. group_concat with an empty separator joins only non-empty
            // values, so the columns read back "11,12" and "13".
            Assert.Equal("7|11,12|13", site.Sql("select count(*), group_concat(MealTime1, ''), group_concat(MealTime5, '') from PackageDetail where PackageID = " + packageID));

            string page = seller.Get("/Seller/AddEditWeeklyPackage/" + packageID).Body;
            Assert.Contains("name=\"Package.title\" value=\"Office week " + u + "\"", page);
            // Reopening writes each stored day back under the same field name it was posted with,
            // with day indexes 0 and 6 intact.
            Assert.Contains("name=\"packageDetails[0].MealTime1array\" value=\"11,12\"", page);
            Assert.Contains("name=\"packageDetails[6].MealTime5array\" value=\"13\"", page);
            Assert.Contains("/Seller/AddEditWeeklyPackage/" + packageID, seller.Get("/Seller/Packages").Body);
            Assert.Contains("Office week " + u, site.Browser().Get("/Home/PackageResult?PackageType=1&term=" + u).Body);

            var other = Seller(out int otherID);
            // The other seller posting this PackageID with its own SellerID gets 400. A signed-out
            // save on the next line gets 401.
            Assert.Equal(400, other.Ajax("/Seller/SaveMonthlyPackage", ("Package.PackageID", packageID), ("Package.SellerID", otherID.ToString()), ("Package.title", "Stolen")).Status);
            Assert.Equal(401, site.Browser().Ajax("/Seller/SaveWeeklyPackage", ("Package.PackageID", packageID), ("Package.SellerID", profileID.ToString()), ("Package.title", "Stolen")).Status);
            string mine = other.Ajax("/Seller/SaveWeeklyPackage", PackageForm(otherID, "1", "Other " + u, "packageDetails")).Body;
            string day = site.Sql("select min(PackageDetailID) from PackageDetail where PackageID = " + packageID);
            // The other seller saves its own package but names a detail row of the first package;
            // the next check shows that row's MealTime1 stays "11,12" and the title is unchanged.
            other.Ajax("/Seller/SaveWeeklyPackage", ("Package.PackageID", mine), ("Package.SellerID", otherID.ToString()), ("packageDetails[0].PackageDetailID", day), ("packageDetails[0].MealTime1array", "9"));
            Assert.Equal("Office week " + u + "|11,12", site.Sql("select title, (select MealTime1 from PackageDetail where PackageDetailID = " + day + ") from Package where PackageID = " + packageID));
        }

        [Fact]
        public void MonthlyPackageKeepsItsWeeksUpdatesInPlaceAndPagesTheList()
        {
            var seller = Seller(out int profileID);
            string u = Unique();
            // One entry per week 1–4 for day 0, meal time 2, with values "21" to "24".
            var days = Enumerable.Range(1, 4).Select(w => ("packageDetailWeek" + w + "[0].MealTime2array", "2" + w)).ToArray();
            // PackageForm builds only week 1's fields (so it uses the "21" entry), and the other
            // three weeks are appended as extra fields via Skip(1).
            var form = PackageForm(profileID, "2", "Month " + u, "packageDetailWeek1", days).Concat(days.Skip(1)).ToArray();
            string packageID = seller.Ajax("/Seller/SaveMonthlyPackage", form).Body;
            // Only rows with a MealTime2 value are joined, ordered by Week, so each week keeps its
            // own value.
            Assert.Equal("1:21,2:22,3:23,4:24", site.Sql("select group_concat(Week || ':' || MealTime2) from (select * from PackageDetail where PackageID = " + packageID + " and MealTime2 <> '' order by Week)"));

            string week3 = site.Sql("select PackageDetailID from PackageDetail where PackageID = " + packageID + " and Week = 3");
            Assert.Contains("name=\"packageDetailWeek3[0].PackageDetailID\" value=\"" + week3 + "\"", seller.Get("/Seller/AddEditMonthlyPackage/" + packageID).Body);
            // Saving with the existing PackageDetailID must update that row in place and reply
            // with the same package id.
            Assert.Equal(packageID, seller.Ajax("/Seller/SaveMonthlyPackage", ("Package.PackageID", packageID), ("Package.SellerID", profileID.ToString()),
                ("Package.title", "Month " + u), ("Package.price", "90"), ("Package.isActive", "false"),
                ("packageDetailWeek3[0].PackageDetailID", week3), ("packageDetailWeek3[0].MealTime2array", "31")).Body);
            // The row keeps Week 3 with the new value 31, and the package takes the new price and
            // the inactive flag.
            Assert.Equal("31|3|90|0", site.Sql("select d.MealTime2, d.Week, k.price, k.isActive from PackageDetail d join Package k on k.PackageID = d.PackageID where d.PackageDetailID = " + week3));
            // Exactly one week-3 row remains, so the update did not add a duplicate.
            Assert.Equal("1", site.Sql("select count(*) from PackageDetail where PackageID = " + packageID + " and Week = 3"));
            Assert.DoesNotContain("Month " + u, site.Browser().Get("/Home/PackageResult?PackageType=2&term=" + u).Body);

            // Two more packages make three for this seller, which the paging checks below rely on.
            for (int i = 0; i < 2; i++)
                seller.Ajax("/Seller/SaveWeeklyPackage", ("Package.PackageID", "0"), ("Package.SellerID", profileID.ToString()), ("Package.title", "Week " + i), ("Package.isActive", "true"));
            // Page 2 at size 2 holds the remaining package, with the total of 3 in the heading and
            // a link back to page 1.
            string second = seller.Get("/Seller/Packages?pageIndex=2&PageSize=2").Body;
            Assert.Contains("Packages (3)", second);
            Assert.Contains("Month " + u, second);
            Assert.Contains("?pageIndex=1&amp;PageSize=2", second);
            // The page with no parameters shows all three edit links.
            Assert.Equal(3, Regex.Matches(seller.Get("/Seller/Packages").Body, "Edit</a>").Count);

            // Without any SellerID the save answers 400 and stores nothing; the SQL doubles the
            // apostrophe so the title matches.
            var noSeller = seller.Ajax("/Seller/SaveWeeklyPackage", ("Package.PackageID", "0"), ("Package.title", "Nobody's " + u));
            Assert.Equal(400, noSeller.Status);
            Assert.Equal("0", site.Sql("select count(*) from Package where title = 'Nobody''s " + u + "'"));
        }

        [Fact]
        public void SignedOutVisitorGetsNoSellerCatalogue()
        {
            var visitor = site.Browser();
            // These pages redirect a signed-out visitor.
            foreach (string path in new[] { "/Seller/MealItems", "/Seller/DealItems", "/Seller/AddEditMeal", "/Seller/AddEditDeal1" })
                Assert.Equal(302, visitor.Get(path).Status);
            // For these pages the only check is that they do not succeed.
            foreach (string path in new[] { "/Seller/Menu", "/Seller/CreateFoodItem", "/Seller/EditFoodItem/1", "/Seller/AddEditDeal", "/Seller/GetMealGallery/1",
                "/Seller/GetDealGallery/1", "/Seller/Packages", "/Seller/AddEditWeeklyPackage", "/Seller/AddEditMonthlyPackage" })
                Assert.NotEqual(200, visitor.Get(path).Status);
            foreach (string grid in new[] { "/Seller/GetMealItems", "/Seller/GetDealItems" })
            {
                // The grid data endpoints also redirect, and the body must carry no grid "data"
                // field.
                var page = visitor.Ajax(grid, Grid(0, 10, "", 1, "asc", "title"));
                Assert.Equal(302, page.Status);
                Assert.DoesNotContain("\"data\"", page.Body);
            }
        }
    }
}
