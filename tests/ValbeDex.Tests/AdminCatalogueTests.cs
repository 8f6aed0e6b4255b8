/*
 * Integration tests drive the site's admin area through a shared SiteFixture. Each test joins
 * fresh users, signs in an administrator Browser and calls admin actions as form posts or Ajax
 * calls. It then checks the HTML or JSON answered, the files written under the site path, and rows
 * read back with site.Sql. A Unique() tag goes into every title, name and order number, so rows
 * from other tests in the shared database are filtered away by search or seller. Grid builds the
 * DataTables form the grid actions read, and Values and Filtered pull fields out of the JSON reply
 * with regular expressions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ValbeDex.Tests;

/// <summary>Admin meals, deals, orders, notices, contact-us queries, timeline, feature requests, look-ups.</summary>
[Collection("Site")]
public class AdminCatalogueTests
{
    /// <summary>
    /// Image bytes uploaded as a photo by several tests. The upload actions must accept them under
    /// a .png name and refuse the same bytes named notes.txt.
    /// </summary>
    static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAADCAIAAAA7ljmRAAAAEElEQVR4nGP4z8AARww4OQD1MQv1NXv7ggAAAABJRU5ErkJggg==");
    /// <summary>
    /// Injected by xUnit as the "Site" collection's shared fixture, so every test here works
    /// against one site and one database.
    /// </summary>
    readonly SiteFixture site;

    public AdminCatalogueTests(SiteFixture site)
    {
        this.site = site;
    }

    /// <summary>
    /// A GUID in "N" format is 32 hex digits with no hyphens; the first ten make a tag short enough
    /// for titles yet unlikely to repeat between runs.
    /// </summary>
    static string Unique() => Guid.NewGuid().ToString("N").Substring(0, 10);

    /// <summary>
    /// Signs up through a fresh Browser with a fixed password and reads the answer body as the new
    /// profile ID. A body that is not a number throws FormatException and fails the test here.
    /// </summary>
    int Join(string name, bool seller) => int.Parse(site.Browser().Join(name + "@a7.test", name, "Pass@123", seller).Body);

    Browser Admin()
    {
        // A new Browser per call, so each test's admin session is separate from the others'.
        var admin = site.Browser();
        // Asserting the sign-in here makes a failed sign-in fail at its cause rather than in a
        // later admin action.
        Assert.Contains("SUCCESS", admin.SignInAdmin().Body);
        return admin;
    }

    /// <summary>A DataTables request as the pages' grids post it, with the page's own filters.</summary>
    static (string, string)[] Grid(int start, int length, string search, int orderColumn, string dir, string fields, params (string, string)[] filters)
    {
        // The names follow DataTables' server-side parameters; draw is fixed at 1 because no test
        // checks it.
        var form = new List<(string, string)> { ("draw", "1"), ("start", start.ToString()), ("length", length.ToString()), ("search[value]", search),
            ("order[0][column]", orderColumn.ToString()), ("order[0][dir]", dir) };
        // Columns are indexed in list order, e.g. "mealID,title,description" gives
        // columns[1][data]=title, so orderColumn 1 sorts by title.
        form.AddRange(fields.Split(',').Select((f, i) => ("columns[" + i + "][data]", f)));
        // Filters are appended last, so callers can also add extra entries such as
        // order[1][column] for a second sort key.
        form.AddRange(filters);
        return form.ToArray();
    }

    /// <summary>The action's JSON answer holds this value ("1" done, "0" nothing changed).</summary>
    static void Answers(string value, Page page) => Assert.Contains("\"" + value + "\"", page.Body);

    /// <summary>
    /// If recordsFiltered is missing, the group is empty and int.Parse throws, which fails the
    /// test.
    /// </summary>
    static int Filtered(Page page) => int.Parse(Regex.Match(page.Body, "\"recordsFiltered\":(\\d+)").Groups[1].Value);

    /// <summary>
    /// The optional quote lets one pattern capture strings, numbers, true/false and null alike.
    /// Each capture stops at the next quote, comma or closing brace, so test values avoid those
    /// characters. Matches come in body order, which is the grid's row order.
    /// </summary>
    static List<string> Values(Page page, string field) =>
        Regex.Matches(page.Body, "\"" + field + "\":\"?([^\",}]*)").Cast<Match>().Select(m => m.Groups[1].Value).ToList();

    /// <summary>
    /// By default this sorts by column 1 (title) ascending and passes isSpecial "0" and an empty
    /// categoryId.
    /// </summary>
    Page Meals(Browser admin, int seller, string categoryId = "", string isSpecial = "0", int start = 0, int length = 10, int order = 1, string dir = "asc") =>
        admin.Ajax("/AdminMeal/GetAllMealItems", Grid(start, length, "", order, dir, "mealID,title,description",
            ("seller", seller.ToString()), ("categoryId", categoryId), ("isSpecial", isSpecial)));

    /// <summary>
    /// Fills price, delivery time and two meal types with fixed values and returns the raw body,
    /// where "1" means saved.
    /// </summary>
    static string NewMeal(Browser admin, int seller, string title, string description, string category) =>
        admin.Ajax("/AdminMeal/AddNewMeal", ("profileID", seller.ToString()), ("title", title), ("description", description), ("price", "9"),
            ("deliveryTime", "30"), ("category", category), ("mealTypeID", "2,3")).Body;

    [Fact]
    public void MealIsCreatedWithItsPhotoUnderItsSeller()
    {
        string tag = Unique();
        int seller = Join("chef" + tag, true);
        // The seller's folder comes from the database because the upload actions take it as
        // FolderID and store files under it.
        string folder = site.Sql("select FolderID from Seller where profileID = " + seller);
        var admin = Admin();
        // The Create page is addressed by the seller's profile ID and must name that seller.
        Assert.Contains("New meal of chef" + tag, admin.Get("/AdminMeal/Create?TypeId=" + seller).Body);
        // The answer is a JSON string, so its quotes are trimmed. The space in "my dish.png" is
        // dropped from the stored name, and only the end of the name is checked.
        string photo = admin.Upload("/AdminMeal/UploadGallery", "file", "my dish.png", Png, ("FolderID", folder)).Body.Trim('"');
        Assert.EndsWith("mydish.png", photo);
        // Each photo is written three times: the original plus the thumb-60 and thumb-200 copies.
        foreach (string dir in new[] { "", "thumb-60/", "thumb-200/" })
            Assert.True(File.Exists(Path.Combine(site.SitePath, "uploads/Product/" + folder + "/" + dir + photo)), dir + photo);
        // a seller who joined after the list was kept in the session; a folder stays inside uploads/Product; a failed save is no success
        int late = Join("late" + tag, true);
        Assert.Contains("New meal of late" + tag, admin.Get("/AdminMeal/Create?TypeId=" + late).Body);
        // FolderID starts with "../", yet each file must be found directly under
        // uploads/Product/<action><tag>. Both upload actions are held to that.
        foreach (var (action, field) in new[] { ("UploadGallery", "file"), ("SaveMealPhoto", "fileData") })
            Assert.True(File.Exists(Path.Combine(site.SitePath, "uploads/Product/" + action + tag + "/" +
                admin.Upload("/AdminMeal/" + action, field, "b.png", Png, ("FolderID", "../" + action + tag)).Body.Trim('"'))), action);
        // profileID 0 names no seller, and Create must answer 400 rather than save.
        Assert.Equal(400, admin.Post("/AdminMeal/Create", ("profileID", "0"), ("title", "Nobody " + tag)).Status);

        var saved = admin.Post("/AdminMeal/Create", ("profileID", seller.ToString()), ("title", "Karahi " + tag), ("description", "spicy"), ("price", "12.5"),
            ("deliveryTime", "30"), ("category", "1"), ("subCategoryID", "1"), ("mealTypeID", "2"), ("galleryItemList[0].filename", photo));
        // A plain form post to Create that succeeds redirects to the meal list instead of
        // answering JSON.
        Assert.Equal(302, saved.Status);
        Assert.EndsWith("/AdminMeal", saved.Location);

        var grid = Meals(admin, seller);
        Assert.Equal(new[] { "Karahi " + tag }, Values(grid, "title"));
        Assert.Equal(new[] { photo }, Values(grid, "image"));
        // The first mealID from the grid is the only meal this seller has, so GetMeal must return
        // its title.
        Assert.Contains("\"title\":\"Karahi " + tag + "\"", admin.Ajax("/AdminMeal/GetMeal", ("id", Values(grid, "mealID")[0])).Body);
    }

    [Fact]
    public void MealGridFiltersSortsPagesAndMarks()
    {
        string tag = Unique();
        int seller = Join("chef" + tag, true);
        var admin = Admin();
        // Only the first add is checked; the other two are assumed to save the same way.
        Assert.Contains("\"1\"", NewMeal(admin, seller, "A " + tag, "zesty", "1"));
        NewMeal(admin, seller, "B " + tag, "mild", "3");
        NewMeal(admin, seller, "C " + tag, "rich", "1");
        // In title order the IDs are A, B, C, so ids[1] is B and ids[2] is C.
        var ids = Values(Meals(admin, seller), "mealID");
        Answers("1", admin.Ajax("/AdminMeal/MarkFeatureMeal", ("id", ids[1]), ("isActive", "true")));
        Answers("1", admin.Ajax("/AdminMeal/MarkSpecialityMeal", ("id", ids[2]), ("isActive", "true")));

        Assert.Equal(new[] { "B " + tag }, Values(Meals(admin, seller, categoryId: "3"), "title"));
        // isSpecial "2" selects featured meals (B) and "1" speciality meals (C).
        Assert.Equal(new[] { "B " + tag }, Values(Meals(admin, seller, isSpecial: "2"), "title"));
        Assert.Equal(new[] { "C " + tag }, Values(Meals(admin, seller, isSpecial: "1"), "title"));
        // Column 2 is description; descending gives zesty (A), rich (C), mild (B).
        Assert.Equal(new[] { "A " + tag, "C " + tag, "B " + tag }, Values(Meals(admin, seller, order: 2, dir: "desc"), "title"));
        // Start 2 with length 2 over three rows leaves only the third (C), while recordsFiltered
        // still counts all 3.
        var page = Meals(admin, seller, start: 2, length: 2);
        Assert.Equal(3, Filtered(page));
        Assert.Equal(new[] { "C " + tag }, Values(page, "title"));

        // no gallery row without a file name; a text file is no picture
        Assert.Contains("\"1\"", admin.Ajax("/AdminMeal/AddNewMeal", ("mealID", ids[0]), ("title", "A2 " + tag), ("price", "9"), ("category", "1"),
            ("gallery[0].filename", ""), ("gallery[0].galleryID", "0"), ("gallery[0].isDeleted", "false")).Body);
        // A's only gallery entry had an empty file name, so no Gallery row may exist for it.
        Assert.Equal("0", site.Sql("select count(*) from Gallery where mealID = " + ids[0]));
        // A refused upload answers an empty JSON string.
        Assert.Equal("\"\"", admin.Upload("/AdminMeal/UploadGallery", "file", "notes.txt", Png, ("FolderID", "f" + tag)).Body);

        // No meal has ID -7, so nothing changes and the answer is "0".
        Answers("0", admin.Ajax("/AdminMeal/MarkActiveMeal", ("id", "-7"), ("isActive", "false")));
        Answers("1", admin.Ajax("/AdminMeal/DeleteMeal", ("id", ids[1])));
        // B is deleted and A was renamed to A2, which still sorts before C.
        Assert.Equal(new[] { "A2 " + tag, "C " + tag }, Values(Meals(admin, seller), "title"));
    }

    /// <summary>
    /// Sorts by title ascending; the search term goes in search[value].
    /// </summary>
    Page Deals(Browser admin, int seller, string search = "", int order = 1, string dir = "asc") =>
        admin.Ajax("/AdminDeal/GetAllDealItems", Grid(0, 10, search, order, dir, "dealID,title,description", ("seller", seller.ToString())));

    [Fact]
    public void DealIsCreatedFromSellersMealsWithPhoto()
    {
        string tag = Unique();
        int seller = Join("chef" + tag, true);
        string folder = site.Sql("select FolderID from Seller where profileID = " + seller);
        var admin = Admin();
        NewMeal(admin, seller, "Biryani " + tag, "rice", "1");
        string mealID = Values(Meals(admin, seller), "mealID")[0];
        // The Create page lists each of the seller's meals as "id: title".
        Assert.Contains(mealID + ": Biryani " + tag, admin.Get("/AdminDeal/Create?id=" + seller).Body);
        // Unlike UploadGallery, SaveDealPhoto answers the bare file name, so nothing is trimmed.
        string photo = admin.Upload("/AdminDeal/SaveDealPhoto", "fileData", "deal.png", Png, ("FolderID", folder)).Body;
        Assert.True(File.Exists(Path.Combine(site.SitePath, "uploads/Deal/" + folder + "/thumb-200/" + photo)));
        // As with meals, the "../" prefix must not take the file out of uploads/Deal.
        string other = admin.Upload("/AdminDeal/UploadPic", "file", "b.png", Png, ("FolderID", "../u" + tag)).Body.Trim('"');
        Assert.True(File.Exists(Path.Combine(site.SitePath, "uploads/Deal/u" + tag + "/" + other)));
        int late = Join("late" + tag, true);
        // A seller who joined after the admin session began must still be offered on the deal
        // Create page.
        Assert.Contains("New deal of late" + tag, admin.Get("/AdminDeal/Create?id=" + late).Body);

        // The whole body of a successful Create is "1".
        Assert.Equal("1", admin.Ajax("/AdminDeal/Create", ("profileID", seller.ToString()), ("title", "Family " + tag), ("description", "for four"),
            ("price", "40"), ("deliveryTime", "45"), ("MealItemIds", mealID), ("image", photo)).Body);
        var grid = Deals(admin, seller);
        Assert.Equal(new[] { "Family " + tag }, Values(grid, "title"));
        Assert.Equal(new[] { photo }, Values(grid, "image"));
        // Deal details carry the titles of the deal's meals, here the one Biryani.
        Assert.Contains("\"title\":\"Biryani " + tag + "\"", admin.Ajax("/AdminDeal/GetDealItemByID", ("id", Values(grid, "dealID")[0])).Body);
    }

    [Fact]
    public void DealEditReplacesMealsAndGridSearchesSorts()
    {
        string tag = Unique();
        int seller = Join("chef" + tag, true);
        var admin = Admin();
        NewMeal(admin, seller, "M1 " + tag, "x", "1");
        NewMeal(admin, seller, "M2 " + tag, "x", "1");
        var meals = Values(Meals(admin, seller), "mealID");
        // D1 and D2 both start with meal M1; their descriptions "b" and "a" sort the reverse of
        // their titles.
        admin.Ajax("/AdminDeal/Create", ("profileID", seller.ToString()), ("title", "D1 " + tag), ("description", "b"), ("price", "5"), ("MealItemIds", meals[0]));
        admin.Ajax("/AdminDeal/Create", ("profileID", seller.ToString()), ("title", "D2 " + tag), ("description", "a"), ("price", "6"), ("MealItemIds", meals[0]));
        var deals = Values(Deals(admin, seller), "dealID");
        // Posting Create with an existing dealID edits that deal, and its meal list is replaced,
        // not added to.
        Assert.Equal("1", admin.Ajax("/AdminDeal/Create", ("dealID", deals[0]), ("profileID", seller.ToString()), ("title", "D1 " + tag),
            ("description", "b"), ("price", "5"), ("MealItemIds", meals[1])).Body);
        Assert.Equal(new[] { "M2 " + tag }, Values(admin.Ajax("/AdminDeal/GetDealItemByID", ("id", deals[0])), "title"));

        // Sorting by description puts D2 ("a") before D1 ("b").
        Assert.Equal(new[] { "D2 " + tag, "D1 " + tag }, Values(Deals(admin, seller, order: 2), "title"));
        // With seller 0 the search text alone narrows the grid to D2.
        Assert.Equal(new[] { "D2 " + tag }, Values(Deals(admin, 0, "D2 " + tag), "title"));
        Answers("1", admin.Ajax("/AdminDeal/MarkActiveDeal", ("id", deals[1]), ("isActive", "false")));
        // In title order D1 stays active and D2 now shows false.
        Assert.Equal(new[] { "true", "false" }, Values(Deals(admin, seller), "isActive"));
        Answers("1", admin.Ajax("/AdminDeal/DeleteDeal", ("id", deals[0])));
        // Deleting an unknown ID answers "0".
        Answers("0", admin.Ajax("/AdminDeal/DeleteDeal", ("id", "-3")));
        Assert.Equal(new[] { "D2 " + tag }, Values(Deals(admin, seller), "title"));
    }

    (int seller, int buyer1, int buyer2) Orders(string tag, params (string n, int buyer, string date, int status, int rating)[] orders)
    {
        // Makes a seller and two buyers whose names carry the tag.
        int seller = Join("chef" + tag, true), buyer1 = Join("b1" + tag, false), buyer2 = Join("b2" + tag, false);
        // Orders are written straight into the database. Each order's one OrderItem takes its
        // orderID from SQLite's last_insert_rowid() in the same call, so it attaches to the order
        // just inserted. Buyer 1 maps to buyer1; any other value maps to buyer2.
        foreach (var o in orders)
            site.Sql(string.Format("INSERT INTO Orders (orderNumber, buyerProfileID, sellerProfileID, orderDate, price, orderStatusID, rating) VALUES ('{0}', {1}, {2}, '{3}', '10', {4}, {5});" +
                "INSERT INTO OrderItem (orderID, title, quantity, price, totalPrice) VALUES (last_insert_rowid(), 'Item {0}', 2, 5, 10)",
                tag + o.n, o.buyer == 1 ? buyer1 : buyer2, seller, o.date, o.status, o.rating));
        return (seller, buyer1, buyer2);
    }

    /// <summary>
    /// Sorts by orderID ascending; filters are form fields such as sellerID or statusID.
    /// </summary>
    static Page OrderGrid(Browser admin, params (string, string)[] filters) =>
        admin.Ajax("/AdminOrder/GetAllOrders", Grid(0, 10, "", 0, "asc", "orderID,orderNumber,statusName", filters));

    [Fact]
    public void OrdersAreListedForTheirSellerAndShownInDetail()
    {
        string tag = Unique();
        // Order A has status 1 and no rating; B has status 6 and rating 5, and belongs to the
        // other buyer.
        var who = Orders(tag, ("A", 1, "2031-01-05 12:00:00", 1, 0), ("B", 2, "2031-01-06 12:00:00", 6, 5));
        var admin = Admin();
        // The Index page's buyer drop-down must offer the new buyer.
        Assert.Contains("<option value=\"" + who.buyer1 + "\">", admin.Get("/AdminOrder/Index").Body);
        var grid = OrderGrid(admin, ("sellerID", who.seller.ToString()));
        // The numbers are sorted in the test, so only the set of orders is compared.
        Assert.Equal(new[] { tag + "A", tag + "B" }, Values(grid, "orderNumber").OrderBy(n => n));

        string id = site.Sql("select orderID from Orders where orderNumber = '" + tag + "A'");
        Assert.Contains("<h1>Order " + id + "</h1>", admin.Get("/AdminOrder/ViewDetail/" + id).Body);
        var detail = admin.Ajax("/AdminOrder/GetOrderDetails", ("id", id)).Body;
        Assert.Contains("\"orderNumber\":\"" + tag + "A\"", detail);
        Assert.Contains("\"title\":\"Item " + tag + "A\"", detail);
    }

    [Fact]
    public void OrderGridFiltersAndHidesOpenCarts()
    {
        string tag = Unique();
        // D has status 0; the other three have statuses 1, 7 and 6.
        var who = Orders(tag, ("A", 1, "2032-02-01 09:00:00", 1, 0), ("B", 1, "2032-02-02 10:00:00", 7, 2), ("C", 2, "2032-02-02 18:00:00", 6, 5), ("D", 2, "2032-02-03 10:00:00", 0, 0));
        var admin = Admin();
        var s = ("sellerID", who.seller.ToString());
        // Four orders were inserted but three are counted, so the status-0 order stays out of the
        // grid.
        Assert.Equal(3, Filtered(OrderGrid(admin, s)));
        Assert.Equal(new[] { tag + "A", tag + "B" }, Values(OrderGrid(admin, s, ("buyerID", who.buyer1.ToString())), "orderNumber").OrderBy(n => n));
        Assert.Equal(new[] { tag + "B" }, Values(OrderGrid(admin, s, ("statusID", "7")), "orderNumber"));
        // A second sort entry reorders the rows but must not change the count.
        Assert.Equal(3, Filtered(OrderGrid(admin, s, ("order[1][column]", "1"), ("order[1][dir]", "desc"))));
        Assert.Equal(new[] { tag + "C" }, Values(OrderGrid(admin, s, ("ratingID", "5")), "orderNumber"));
        // A date filter matches whole days: B and C fall on the same day at different hours.
        Assert.Equal(new[] { tag + "B", tag + "C" }, Values(OrderGrid(admin, s, ("orderDate", "2032-02-02")), "orderNumber").OrderBy(n => n));
        // An unknown ID answers an order whose orderID is null rather than an error.
        Assert.Contains("\"orderID\":null", admin.Ajax("/AdminOrder/GetOrderDetails", ("id", "-1")).Body);
    }

    /// <summary>
    /// Sorts by title ascending, with search text and filters passed through.
    /// </summary>
    static Page Notices(Browser admin, string search, params (string, string)[] filters) =>
        admin.Ajax("/AdminNotification/GetAllNotification", Grid(0, 10, search, 1, "asc", "notificationID,title", filters));

    /// <summary>
    /// Country and city "0" and type "1" are the defaults. The new ID is found by searching the
    /// title, and Single throws unless exactly one notice matches, which the tag ensures.
    /// </summary>
    string AddNotice(Browser admin, string title, string group, string country = "0", string city = "0", string type = "1", string date = "2031-03-04")
    {
        Assert.Contains("\"1\"", admin.Ajax("/AdminNotification/AddNewNotice", ("notificationID", "0"), ("title", title), ("notice", "text of " + title),
            ("noticeDate", date), ("notificationTypeID", type), ("groupID", group), ("countryID", country), ("cityID", city)).Body);
        return Values(Notices(admin, title), "notificationID").Single();
    }

    /// <summary>
    /// A fresh, signed-out Browser asks the buyer or seller notification grid for one profile's
    /// notices, up to 100 rows.
    /// </summary>
    Page Received(string who, int profileID) =>
        site.Browser().Ajax("/" + who + "/GetNotifications", Grid(0, 100, "", 0, "asc", "title", ("profileID", profileID.ToString())));

    [Fact]
    public void NoticeAddedByTheAdministratorReachesItsGroup()
    {
        string tag = Unique();
        int buyer = Join("b" + tag, false), seller = Join("chef" + tag, true);
        var admin = Admin();
        // Group 3 is the one labelled Buyers in the page's drop-down.
        Assert.Contains("<option value=\"3\">Buyers</option>", admin.Get("/AdminNotification/Index").Body);
        AddNotice(admin, "Eid offers " + tag, "3");
        Assert.Contains("Eid offers " + tag, Received("Buyer", buyer).Body);
        // A seller is outside group 3 and must not get the notice.
        Assert.DoesNotContain("Eid offers " + tag, Received("Seller", seller).Body);
    }

    [Fact]
    public void NoticeGridFiltersAndInactiveNoticesReachNobody()
    {
        string tag = Unique();
        int buyer = Join("b" + tag, false);
        var admin = Admin();
        // Only this notice has type 2 and that date, so each of those filters picks it alone.
        string all = AddNotice(admin, "All " + tag, "1", type: "2", date: "2031-04-01");
        // Group 2 with country 2 and city 3; the buyers' notice below has country 2 and no city.
        AddNotice(admin, "Dubai sellers " + tag, "2", "2", "3");
        AddNotice(admin, "UAE buyers " + tag, "3", "2");
        Assert.Equal(new[] { "All " + tag }, Values(Notices(admin, tag, ("groupID", "1")), "title"));
        Assert.Equal(new[] { "All " + tag }, Values(Notices(admin, tag, ("typeID", "2")), "title"));
        Assert.Equal(new[] { "All " + tag }, Values(Notices(admin, tag, ("noticeDate", "2031-04-01")), "title"));
        Assert.Equal(new[] { "Dubai sellers " + tag }, Values(Notices(admin, tag, ("cityID", "3")), "title"));
        Assert.Equal(new[] { "Dubai sellers " + tag, "UAE buyers " + tag }, Values(Notices(admin, tag, ("countryID", "2")), "title"));

        // a buyer with no country gets only notices for all countries, of the buyers' or everyone's group
        Assert.Equal(new[] { "All " + tag }, Values(Received("Buyer", buyer), "title").Where(t => t.EndsWith(tag)));
        // An inactive notice must drop out of the buyer's notifications.
        Answers("1", admin.Ajax("/AdminNotification/MarkActiveNotice", ("id", all), ("isActive", "false")));
        Assert.DoesNotContain("All " + tag, Received("Buyer", buyer).Body);
        Answers("1", admin.Ajax("/AdminNotification/DeleteNotice", ("id", all)));
        // A second delete of the same ID finds nothing and answers "0".
        Answers("0", admin.Ajax("/AdminNotification/DeleteNotice", ("id", all)));
        // The deleted notice leaves the grid, so two notices remain under the tag.
        Assert.Equal(2, Filtered(Notices(admin, tag)));
        Assert.Equal(2, Filtered(Notices(admin, tag, ("order[1][column]", "0"), ("order[1][dir]", "desc"))));
        // Saving onto a deleted notice's ID changes nothing and answers "0".
        Answers("0", admin.Ajax("/AdminNotification/AddNewNotice", ("notificationID", all), ("title", "again")));
    }

    /// <summary>
    /// Column 2 is email, so rows follow the askers' emails.
    /// </summary>
    Page Queries(Browser admin, string search, int start = 0, int length = 10, string dir = "asc") =>
        admin.Ajax("/AdminContactUs/GetAllContactUsQueries", Grid(start, length, search, 2, dir, "contactUsID,name,email,status,reply"));

    [Fact]
    public void ContactUsRepliesAreMailedToEachAskerAndStatusesChange()
    {
        string tag = Unique();
        // Three queries are posted by signed-out visitors, each under its own email carrying the
        // tag.
        foreach (string n in new[] { "a", "b", "c" })
            site.Browser().Post("/Home/SendContactUsEmail", ("name", "Asker"), ("email", n + tag + "@a7.test"), ("query", "Sharjah? " + tag));
        var admin = Admin();
        var grid = Queries(admin, tag);
        Assert.Equal(new[] { "New", "New", "New" }, Values(grid, "status"));
        // In email order the IDs belong to askers a, b and c.
        var ids = Values(grid, "contactUsID");

        // Repeated keys send matching lists: ids[0] and ids[1], each with its own email and
        // profileID, get one reply with status 3.
        Answers("1", admin.Ajax("/AdminContactUs/SaveReply", ("id", ids[0]), ("id", ids[1]), ("email", "a" + tag + "@a7.test"),
            ("email", "b" + tag + "@a7.test"), ("profileID", "0"), ("profileID", "0"), ("statusID", "3"), ("reply", "Yes we deliver " + tag)));
        // Each of the two askers must get exactly one mail with the reply, sent from the shop's
        // order sender.
        foreach (string n in new[] { "a", "b" })
            Assert.Contains("From: order@shop.example", site.MailsTo(n + tag + "@a7.test").Single(m => m.Contains("Yes we deliver " + tag)));
        Answers("1", admin.Ajax("/AdminContactUs/ChangeQueryStatus", ("id", ids[2]), ("email", "c" + tag + "@a7.test"), ("profileID", "0"), ("statusID", "4")));
        // In descending email order c, b, a: status 4 shows as Closed and status 3 as Replied.
        Assert.Equal(new[] { "Closed", "Replied", "Replied" }, Values(Queries(admin, tag, dir: "desc"), "status"));
        // Start 2 with length 2 in ascending order leaves only c.
        Assert.Equal(new[] { "c" }, Values(Queries(admin, tag, 2, 2), "email").Select(e => e.Substring(0, 1)));
        // An unknown query ID answers "0".
        Answers("0", admin.Ajax("/AdminContactUs/ChangeQueryStatus", ("id", "-5"), ("email", "x@a7.test"), ("profileID", "0"), ("statusID", "4")));
    }

    [Fact]
    public void TimelineShowsTheSignInAndTheAdministratorsActions()
    {
        string tag = Unique();
        var admin = Admin();
        // Adding a notice logs an entry on the administrator's timeline.
        AddNotice(admin, "Timeline " + tag, "1");
        Assert.Contains("<h1>My timeline</h1>", admin.Get("/AdminTimeline").Body);
        // Searching for the tag matches only that notice's entry.
        var grid = admin.Ajax("/AdminTimeline/GetAdminUserTimeline", Grid(0, 10, tag, 0, "asc", "name"));
        Assert.Equal(new[] { "Notice added" }, Values(grid, "name"));
        Assert.Equal(new[] { "Notice added" }, Values(admin.Ajax("/AdminTimeline/GetAdminUserTimeline", Grid(0, 10, tag, 0, "asc", "name,description", ("order[1][column]", "1"), ("order[1][dir]", "desc"))), "name"));
        // One row is enough: Admin() has just signed in, so a sign-in entry exists with its
        // recorded IP and machine signature.
        var signIns = admin.Ajax("/AdminTimeline/GetAdminUserTimeline", Grid(0, 1, "Signed in", 0, "asc", "name"));
        Assert.Contains("\"ipAddress\":\"127.0.0.1\"", signIns.Body);
        Assert.Contains("\"machineSignature\":\"MachineSignature-Desktop\"", signIns.Body);
    }

    [Fact]
    public void FeatureRequestOfASellerIsListedAndItsStatusMarked()
    {
        string tag = Unique();
        int seller = Join("chef" + tag, true);
        // Dates go to AddFeatureRequest as DateTime.Ticks strings; the request is posted without
        // an admin sign-in.
        Answers("1", site.Browser().Ajax("/Seller/AddFeatureRequest", ("profileID", seller.ToString()), ("startDate", new DateTime(2031, 5, 1).Ticks.ToString()),
            ("endDate", new DateTime(2031, 5, 8).Ticks.ToString()), ("note", "Eid week " + tag), ("amount", "50")));
        var admin = Admin();
        var fields = "featureRequestID,displayTitle,status";
        var grid = admin.Ajax("/AdminFeatureUser/GetAllUsers", Grid(0, 10, tag, 1, "asc", fields));
        Assert.Equal(new[] { "Requested" }, Values(grid, "status"));
        // Status 2 shows as Approved when the grid is read again.
        Answers("1", admin.Ajax("/AdminFeatureUser/MarkStatus", ("requestID", Values(grid, "featureRequestID")[0]), ("statusID", "2")));
        Assert.Equal(new[] { "Approved" }, Values(admin.Ajax("/AdminFeatureUser/GetAllUsers", Grid(0, 10, tag, 1, "asc", fields)), "status"));
        // An unknown request ID answers "0".
        Answers("0", admin.Ajax("/AdminFeatureUser/MarkStatus", ("requestID", "-1"), ("statusID", "2")));
    }

    [Fact]
    public void CommonLookUpsAnswerFromTheDatabase()
    {
        string tag = Unique();
        // The new seller and buyer give GetSellers and GetBuyers a row this test can look for.
        Join("chef" + tag, true);
        Join("b" + tag, false);
        var admin = Admin();
        // Each entry is action:field:value, split first on '|' and then on ':'.
        string[] lookUps = ("GetAddressTypes:name:Kitchen|GetCities:name:Sharjah|GetGenders:name:Female|GetMaritalStatus:name:Married|GetProfileTitles:name:Mrs|" +
            "GetRegistrationStatus:name:Register again|GetUserRoles:name:Buyer|GetCountries:name:United Arab Emirates|GetUserFilter:name:Inactive|" +
            "GetCategories:name:Desserts|GetSubCategories:name:Grills|GetSellers:displayTitle:chef" + tag + "|GetMealType:name:Snack|GetRatings:name:5|" +
            "GetOrderStatus:statusName:Dispatched|GetBuyers:username:b" + tag + "|GetContactUsStatus:name:Closed|GetContactUsType:name:Complaint|" +
            "GetAllDistanceUnit:name:mile|GetAllCurrencies:currSign:AED|GetAllNoitificationGroups:name:Sellers|GetAllNotificationType:name:Announcement").Split('|');
        for (int i = 0; i < lookUps.Length; i++)
        {
            string[] part = lookUps[i].Split(':');
            // The first seven look-ups are fetched by plain GET and the rest by Ajax, so both
            // kinds of request are exercised.
            var answer = i < 7 ? admin.Get("/Common/" + part[0]) : admin.Ajax("/Common/" + part[0]);
            Assert.Contains("\"" + part[1] + "\":\"" + part[2] + "\"", answer.Body);
        }
        // Country 2's cities include Dubai and leave out Karachi.
        var cities = admin.Ajax("/Common/GetCountryCities", ("id", "2")).Body;
        Assert.Contains("Dubai", cities);
        Assert.DoesNotContain("Karachi", cities);
        // A non-numeric ID answers an empty Result list.
        Assert.Equal("{\"Result\":[]}", admin.Ajax("/Common/GetCountryCities", ("id", "two")).Body);
    }

    [Fact]
    public void SignedOutVisitorGetsNoAdministrationPageNorAction()
    {
        var visitor = site.Browser();
        // Each admin page, and a Common look-up, sends a signed-out visitor to /Home.
        foreach (string page in new[] { "/AdminMeal", "/AdminDeal", "/AdminOrder", "/AdminNotification", "/AdminContactUs", "/AdminTimeline", "/AdminFeatureUser", "/Common/GetGenders" })
            Assert.EndsWith("/Home", visitor.Get(page).Location);
        string title = "Intruder " + Unique();
        // Ajax actions answer a signed-out visitor with a UserInfo object instead of doing the
        // work.
        Assert.Contains("\"UserInfo\"", visitor.Ajax("/AdminNotification/AddNewNotice", ("notificationID", "0"), ("title", title), ("groupID", "1")).Body);
        Assert.Contains("\"UserInfo\"", visitor.Ajax("/AdminOrder/GetOrderDetails", ("id", "1")).Body);
        // The refused AddNewNotice must not have written a row.
        Assert.Equal("0", site.Sql("select count(*) from Notification where title = '" + title + "'"));
    }
}
