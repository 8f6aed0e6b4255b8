/*
 * Drives the administration area end to end against one shared site fixture, with every admin test
 * signing in through its own browser first. Tests post forms and DataTables-style grid requests to
 * the admin controllers, then check the outcome by pulling values out of the JSON replies with
 * regular expressions or by querying the database directly. Names carry a GUID slice so rows from
 * different tests and runs never match each other's searches. The seller and buyer helpers post
 * fixed, name-derived field values that later assertions compare against, and the country test
 * puts back the row it changed in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace ValbeDex.Tests;

/// <summary>Dashboard, categories, sub-categories, countries, sellers, buyers, administrators.</summary>
[Collection("Site")]
public class AdminPeopleTests
{
    /// <summary>
    /// Bytes posted wherever a picture upload is needed; later assertions expect them to be stored,
    /// given thumbnails, listed and downloaded again unchanged.
    /// </summary>
    static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAIAAABLbSncAAAAEklEQVR4nGP4z8CAFWEXHbQSACj/P8Fu7N9hAAAAAElFTkSuQmCC");
    /// <summary>
    /// An id the tests treat as unknown: lookups are expected to return empty objects for it, and
    /// edits or status changes a zero result.
    /// </summary>
    const string Missing = "999999999";
    /// <summary>
    /// Shared fixture that hands out fresh browsers, runs raw SQL and knows the site's folder on
    /// disk; it is injected per test by the "Site" collection.
    /// </summary>
    readonly SiteFixture site;

    public AdminPeopleTests(SiteFixture site)
    {
        this.site = site;
    }

    /// <summary>
    /// Passes only when the key is followed by a quoted value, so Is("retVal", "1", json) needs the
    /// text "retVal":"1"; an unquoted 1 would fail.
    /// </summary>
    static void Is(string key, string value, string json) => Assert.Contains("\"" + key + "\":\"" + value + "\"", json);

    /// <summary>
    /// Appends the first 8 hex digits of a new GUID, for example "cat" plus "3fa2b1c0", so a grid
    /// search on the result finds only rows this test created.
    /// </summary>
    static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

    /// <summary>The first value of a JSON member.</summary>
    static string Field(string json, string name)
    {
        // Group 1 takes a quoted value, allowing backslash escapes (which stay in the result);
        // group 2 takes a bare value up to the next comma, brace or bracket. For "rate":3.67, the
        // result is "3.67". Only the first occurrence is read, and null is returned when the
        // member is absent.
        var m = Regex.Match(json, "\"" + name + "\":(?:\"((?:[^\"\\\\]|\\\\.)*)\"|([^,}\\]]*))");
        return m.Success ? (m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value) : null;
    }

    /// <summary>
    /// Returns every occurrence in document order, with an optional opening quote, each capture
    /// stopping at a quote, comma or closing brace; tests rely on this order, for example
    /// newest-first histories.
    /// </summary>
    static List<string> Fields(string json, string name) =>
        Regex.Matches(json, "\"" + name + "\":\"?([^\",}]*)").Cast<Match>().Select(m => m.Groups[1].Value).ToList();

    /// <summary>A DataTables request as the page's grid script posts it.</summary>
    static Page Grid(Browser b, string url, string search, int start = 0, int length = 10, string sort = null, string dir = "asc", params (string, string)[] filters)
    {
        // Draw is always 1 and sorting is always on column 0. That column's data name is sent only
        // when sort is given, and the extra pairs go last, which lets a caller add a second order
        // column.
        var f = new List<(string, string)> { ("draw", "1"), ("start", start.ToString()), ("length", length.ToString()), ("search[value]", search), ("order[0][column]", "0"), ("order[0][dir]", dir) };
        if (sort != null) f.Add(("columns[0][data]", sort));
        f.AddRange(filters);
        return b.Ajax(url, f.ToArray());
    }

    Browser Admin()
    {
        // A fresh browser per call, so each test has its own session cookie.
        var b = site.Browser();
        // Failing here shows a sign-in problem before any later assertion can mislead.
        Assert.Contains("SUCCESS", b.SignInAdmin().Body);
        return b;
    }

    static string NewSeller(Browser admin, string name) =>
        admin.Ajax("/AdminSeller/Create", ("profileID", "0"), ("profile.username", name), ("profile.email", name + "@x.test"), ("profile.password", "Chef@123"),
            ("profile.firstName", "First" + name), ("profile.lastName", "Last"), ("profile.DOB", "1990-05-04"), ("address.address", "1 Road " + name),
            ("address.countryID", "2"), ("address.cityID", "3"), ("displayTitle", "Kitchen " + name), ("registrationStatusID", "2"), ("bankName", "Bank" + name)).Body;

    /// <summary>
    /// Reads the profile id straight from the database by email and returns it as text; tests use
    /// it when the endpoint's reply does not carry the id.
    /// </summary>
    string ProfileID(string email) => site.Sql("select profileID from Profile where email = '" + email + "'");

    /// <summary>
    /// ProfileID 0 creates a buyer with password Buy@123, gender 2, country 2, city 3 and address
    /// "5 Block " + name. The last name is "Z" + name, which the grid sort test orders on.
    /// </summary>
    static string NewBuyer(Browser admin, string name) =>
        admin.Ajax("/AdminBuyer/Create", ("profileID", "0"), ("username", name), ("email", name + "@x.test"), ("password", "Buy@123"), ("firstName", "Buyer" + name),
            ("lastName", "Z" + name), ("genderID", "2"), ("address", "5 Block " + name), ("countryID", "2"), ("cityID", "3")).Body;

    /// <summary>
    /// int.Parse throws if the dashboard JSON lacks the named member, since Field then returns
    /// null.
    /// </summary>
    static int Figure(Browser admin, string name) => int.Parse(Field(admin.Ajax("/AdminHome/GetAdminDashboardData").Body, name));

    [Fact]
    public void DashboardCountsStoredSellersAndBuyers()
    {
        var admin = Admin();
        Assert.Contains("<h1>Dashboard</h1>", admin.Get("/AdminHome").Body);
        // Counts are read before creating anything, so the test holds whatever rows other tests
        // left behind; the shared collection keeps tests from running at the same time.
        int sellers = Figure(admin, "totalSellers"), buyers = Figure(admin, "totalBuyers"), pending = Figure(admin, "pendingSellers");
        NewSeller(admin, Unique("dash"));
        NewBuyer(admin, Unique("dash"));
        Assert.Equal(sellers + 1, Figure(admin, "totalSellers"));
        Assert.Equal(buyers + 1, Figure(admin, "totalBuyers"));
        // The new seller counts as pending because NewSeller posts registration status 2.
        Assert.Equal(pending + 1, Figure(admin, "pendingSellers"));
    }

    [Fact]
    public void CategoryIsAddedEditedDeactivatedAndDeleted()
    {
        var admin = Admin();
        Assert.Contains("<h1>Categories</h1>", admin.Get("/AdminCategory").Body);
        string name = Unique("cat");
        // CategoryID 0 creates; the same endpoint with an existing id edits, as the next calls do.
        Is("retVal", "1", admin.Ajax("/AdminCategory/AddNewCategory", ("categoryID", "0"), ("name", name), ("description", "Warm")).Body);
        // The new id is found by searching the grid for the unique name, since the add reply only
        // says whether it worked.
        string id = Field(Grid(admin, "/AdminCategory/GetAllCategories", name).Body, "categoryID");
        admin.Ajax("/AdminCategory/AddNewCategory", ("categoryID", id), ("name", name + "x"), ("description", "Hot"));
        admin.Ajax("/AdminCategory/MarkActiveCategory", ("id", id), ("isActive", "false"));
        string got = admin.Ajax("/AdminCategory/GetCategory", ("id", id)).Body;
        Assert.Equal(name + "x", Field(got, "name"));
        Assert.Equal("false", Field(got, "isActive"));
        Is("retVal", "1", admin.Ajax("/AdminCategory/DeleteCategory", ("id", id)).Body);
        // After deletion a search on the name must match no rows at all.
        Assert.Contains("\"recordsFiltered\":0", Grid(admin, "/AdminCategory/GetAllCategories", name).Body);
    }

    [Fact]
    public void SubCategoryIsAddedUnderACategoryEditedDeactivatedAndDeleted()
    {
        var admin = Admin();
        // Category ids are scraped from the page's option tags; two are needed so the sub-category
        // can be moved from the first to the second.
        var options = Regex.Matches(admin.Get("/AdminSubCategory").Body, "<option value=\"(\\d+)\">").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
        Assert.True(options.Count >= 2);
        string name = Unique("sub");
        Is("data", "1", admin.Ajax("/AdminSubCategory/AddNewSubCategory", ("subCategoryID", "0"), ("categoryID", options[0]), ("name", name)).Body);
        string id = Field(Grid(admin, "/AdminSubCategory/GetAllSubCategories", name).Body, "subCategoryID");
        // Re-posting with the existing id edits: the sub-category moves to the second category and
        // gains a description.
        admin.Ajax("/AdminSubCategory/AddNewSubCategory", ("subCategoryID", id), ("categoryID", options[1]), ("name", name), ("description", "Moved"));
        admin.Ajax("/AdminSubCategory/MarkActiveSubCategory", ("id", id), ("isActive", "false"));
        string got = admin.Ajax("/AdminSubCategory/GetSubCategory", ("id", id)).Body;
        Assert.Equal(options[1], Field(got, "categoryID"));
        Assert.Equal("Moved", Field(got, "description"));
        Assert.Equal("false", Field(got, "isActive"));
        Is("data", "1", admin.Ajax("/AdminSubCategory/DeleteSubCategory", ("id", id)).Body);
        Assert.Contains("\"recordsFiltered\":0", Grid(admin, "/AdminSubCategory/GetAllSubCategories", name).Body);
    }

    [Fact]
    public void CountryConfigurationTakesCurrencyAndUnitFromTheLookups()
    {
        var admin = Admin();
        string page = admin.Get("/AdminCountry").Body;
        // Takes the first option whose text ends in a parenthesised sign, such as "Name (X)",
        // capturing the id and X. The unit pattern takes the first option directly after the
        // distanceUnitID select, with its id and text.
        var currency = Regex.Match(page, "<option value=\"(\\d+)\">[^<(]+\\(([^)]+)\\)</option>");
        var unit = Regex.Match(page, "name=\"distanceUnitID\">\\s*<option value=\"(\\d+)\">([^<]+)</option>");
        string list = admin.Ajax("/AdminCountry/GetCountries").Body;
        var ids = Fields(list, "countryID");
        // GetCountries must list every Country row, inactive ones included, since its count has to
        // equal the table's.
        Assert.Equal(int.Parse(site.Sql("select count(*) from Country")), ids.Count);
        // The last country is changed, and its full state is saved first so it can be put back.
        string id = ids.Last(), before = admin.Ajax("/AdminCountry/GetCountry", ("id", id)).Body;
        try
        {
            Is("result", "1", admin.Ajax("/AdminCountry/EditCountryConfiguration", ("countryID", id), ("currencyID", currency.Groups[1].Value),
                ("distanceUnitID", unit.Groups[1].Value), ("rate", "3.67"), ("isHalal", "true")).Body);
            admin.Ajax("/AdminCountry/MarkActiveCountry", ("id", id), ("isActive", "false"));
            string got = admin.Ajax("/AdminCountry/GetCountry", ("id", id)).Body;
            Assert.Equal(currency.Groups[2].Value, Field(got, "currSign"));
            Assert.Equal(unit.Groups[2].Value, Field(got, "unit"));
            Assert.Equal("3.67", Field(got, "rate"));
            Assert.Equal("true", Field(got, "isHalal"));
            Assert.Equal("false", Field(got, "isActive"));
        }
        finally
        {
            // Restores the saved configuration and reactivates the country even if an assertion
            // failed, so later tests see the country as it was.
            admin.Ajax("/AdminCountry/EditCountryConfiguration", ("countryID", id), ("currencyID", Field(before, "currencyID")),
                ("distanceUnitID", Field(before, "distanceUnitID")), ("rate", Field(before, "rate")), ("isHalal", Field(before, "isHalal")));
            admin.Ajax("/AdminCountry/MarkActiveCountry", ("id", id), ("isActive", "true"));
        }
    }

    [Fact]
    public void SellerCreatedByAdminIsListedAndCanSignIn()
    {
        var admin = Admin();
        Assert.Contains("<h1>New seller</h1>", admin.Get("/AdminSeller/Create").Body);
        string name = Unique("chef");
        Assert.Contains("SUCCESS", NewSeller(admin, name));
        // Filter 0 lists sellers whatever their status: this one is "Submitted" yet found, while
        // later filters 3 and 2 split by status.
        string grid = Grid(admin, "/AdminSeller/GetAllSellers", name, filters: ("registrationID", "0")).Body;
        Assert.Equal("Kitchen " + name, Field(grid, "displayTitle"));
        Assert.Equal("Submitted", Field(grid, "registrationStatus"));
        string id = Field(grid, "profileID");
        string seller = admin.Ajax("/AdminSeller/GetSeller", ("id", id)).Body;
        Assert.Equal("Bank" + name, Field(seller, "bankName"));
        Assert.Equal("2", Field(seller, "countryID"));
        // The edit page is the Create route with the profile id appended, prefilled with the saved
        // address.
        Assert.Contains("value=\"1 Road " + name + "\"", admin.Get("/AdminSeller/Create/" + id).Body);
        // A seller's client login answers with its profile id as the body.
        Assert.Equal(id, site.Browser().ClientLogin(name + "@x.test", "Chef@123").Body);
    }

    [Fact]
    public void SellerStatusAddressActiveAndDeleteAreRecorded()
    {
        var admin = Admin();
        string name = Unique("chef");
        NewSeller(admin, name);
        // The seller row has its own id, separate from the profile id; ChangeRegistrationStatus
        // takes both.
        string id = ProfileID(name + "@x.test"), sellerID = site.Sql("select sellerID from Seller where profileID = " + id);
        Is("obj", "1", admin.Ajax("/AdminSeller/ChangeRegistrationStatus", ("id", sellerID), ("pID", id), ("statusID", "3")).Body);
        // With an unknown profile id the change is refused with 0 and adds no history entry, so
        // the history below holds exactly two names.
        Is("obj", "0", admin.Ajax("/AdminSeller/ChangeRegistrationStatus", ("id", sellerID), ("pID", Missing), ("statusID", "3")).Body);
        // History is newest first: the approval, then the original submission.
        Assert.Equal(new[] { "Approved", "Submitted" }, Fields(admin.Ajax("/AdminSeller/GetRegistrationStatusHistory", ("id", id)).Body, "name"));
        Assert.Contains("\"recordsFiltered\":1", Grid(admin, "/AdminSeller/GetAllSellers", name, filters: ("registrationID", "3")).Body);
        Assert.Contains("\"recordsFiltered\":0", Grid(admin, "/AdminSeller/GetAllSellers", name, filters: ("registrationID", "2")).Body);

        // A partial edit carrying only the address: the history grows to two entries, newest
        // first, and fields left out, like the display title, keep their values.
        admin.Ajax("/AdminSeller/AddNewEditSeller", ("profileID", id), ("address.address", "9 New Street"), ("address.cityID", "1"));
        var history = Fields(admin.Ajax("/AdminSeller/GetSellerAddressHistory", ("id", id)).Body, "address");
        Assert.Equal(2, history.Count);
        Assert.StartsWith("9 New Street", history[0]);
        Assert.Equal("Kitchen " + name, Field(admin.Ajax("/AdminSeller/GetSeller", ("id", id)).Body, "displayTitle"));
        // Editing an unknown profile answers with ERROR instead of creating one.
        Assert.Contains("ERROR", admin.Ajax("/AdminSeller/AddNewEditSeller", ("profileID", Missing), ("displayTitle", "Kitchen " + name)).Body);

        admin.Ajax("/AdminSeller/MarkActiveSeller", ("id", id), ("isActive", "false"));
        // Relies on isActive being followed directly by deliveryRange in the grid's JSON.
        Assert.Contains("\"isActive\":false,\"deliveryRange\"", Grid(admin, "/AdminSeller/GetAllSellers", name, filters: ("registrationID", "0")).Body);
        Is("obj", "1", admin.Ajax("/AdminSeller/DeleteSeller", ("id", id)).Body);
        // A second delete of the same seller reports 0.
        Is("obj", "0", admin.Ajax("/AdminSeller/DeleteSeller", ("id", id)).Body);
        Assert.Contains("\"recordsFiltered\":0", Grid(admin, "/AdminSeller/GetAllSellers", name, filters: ("registrationID", "0")).Body);
        // Once deleted, the seller's client login is refused with status 400.
        Assert.Equal(400, site.Browser().ClientLogin(name + "@x.test", "Chef@123").Status);
    }

    [Fact]
    public void SellerDocumentsAreListedAndDownloaded()
    {
        var admin = Admin();
        string name = Unique("chef");
        NewSeller(admin, name);
        var seller = site.Browser();
        string id = seller.ClientLogin(name + "@x.test", "Chef@123").Body;
        // The upload answers with the stored file name as a JSON string; trimming drops the
        // quotes.
        string card = seller.Upload("/Seller/UploadCNICFrontPic", "file", "card.png", Png).Body.Trim('"');
        // Saving work info with the stored name is what makes the file appear among the seller's
        // documents under CNICFrontPic/.
        seller.Ajax("/Seller/SaveSellerWorkInfo", ("profileID", id), ("isEditProfile", "false"), ("cnicFront", card));

        string documents = admin.Ajax("/AdminSeller/GetSellerDocuments", ("id", id)).Body;
        Assert.Equal("CNICFrontPic/" + card, Field(documents, "fileName"));
        // The single download returns the uploaded bytes, checked by the IHDR and IEND markers in
        // them.
        var one = admin.Get("/AdminSeller/DownloadSellerFile?url=CNICFrontPic/" + card);
        Assert.Contains("IHDR", one.Body);
        Assert.Contains("IEND", one.Body);
        // The whole folder comes back as a zip archive (it starts with PK) with the uploaded name
        // among its entries.
        var all = admin.Get("/AdminSeller/DownloadSellerAllFiles?id=CNICFrontPic");
        Assert.StartsWith("PK", all.Body);
        Assert.Contains(card, all.Body);
        // An absent file, an absent folder and any path climbing out with .. all return an empty
        // body.
        Assert.Equal("", admin.Get("/AdminSeller/DownloadSellerFile?url=CNICFrontPic/missing-" + card).Body);
        Assert.Equal("", admin.Get("/AdminSeller/DownloadSellerAllFiles?id=" + Unique("nofolder")).Body);
        Assert.Equal("", admin.Get("/AdminSeller/DownloadSellerFile?url=../Web.config").Body);
        Assert.Equal("", admin.Get("/AdminSeller/DownloadSellerAllFiles?id=..").Body);
    }

    [Fact]
    public void UploadsKeepPicturesWithThumbnailsAndRefuseOtherFiles()
    {
        var admin = Admin();
        // Each entry is an upload endpoint, its folder under uploads and the thumbnail subfolder
        // it must also write.
        var uploads = new[] { ("/AdminSeller/UploadBanner", "Banners", "thumb-600"), ("/AdminSeller/UploadProfilePic", "ProfilePictures", "thumb-200"),
            ("/AdminBuyer/UploadProfilePic", "ProfilePictures", "thumb-70"), ("/AdminUser/UploadProfilePic", "ProfilePictures", "thumb-200") };
        foreach (var (url, folder, thumb) in uploads)
        {
            // The name has a space; the saved name must end in "myphoto.png", so the space is
            // dropped.
            string saved = admin.Upload(url, "file", "my photo.png", Png, ("FolderID", "")).Body.Trim('"');
            Assert.EndsWith("myphoto.png", saved);
            Assert.True(File.Exists(Path.Combine(site.SitePath, "uploads", folder, saved)), url);
            Assert.True(File.Exists(Path.Combine(site.SitePath, "uploads", folder, thumb, saved)), url);
            // A non-picture file is refused, with the reply being an empty JSON string.
            Assert.Equal("\"\"", admin.Upload(url, "file", "notes.txt", Encoding.UTF8.GetBytes("text")).Body);
        }
    }

    [Fact]
    public void BuyerCreatedByAdminIsListedKeepsAddressAndFavourites()
    {
        var admin = Admin();
        Assert.Contains("<h1>New buyer</h1>", admin.Get("/AdminBuyer/Create").Body);
        string name = Unique("buyer"), sellerName = Unique("chef");
        Is("data", "1", NewBuyer(admin, name));
        string id = Field(Grid(admin, "/AdminBuyer/GetAllBuyers", name).Body, "profileID");
        string buyer = admin.Ajax("/AdminBuyer/GetBuyer", ("id", id)).Body;
        Assert.Equal("5 Block " + name, Field(buyer, "address"));
        Assert.Equal("2", Field(buyer, "genderID"));
        // The SellerDetail route, given a buyer's id, shows a "Buyer {id}" heading.
        Assert.Contains("<h1>Buyer " + id + "</h1>", admin.Get("/AdminBuyer/SellerDetail/" + id).Body);

        NewSeller(admin, sellerName);
        var browser = site.Browser();
        Assert.Equal(id, browser.ClientLogin(name + "@x.test", "Buy@123").Body);
        // Favourites are added by the signed-in buyer's browser, with the seller identified by its
        // profile id.
        browser.Ajax("/Buyer/AddFavourites", ("sellerID", ProfileID(sellerName + "@x.test")), ("buyerID", id));
        Assert.Equal("Kitchen " + sellerName, Field(admin.Ajax("/AdminBuyer/GetBuyerFavourites", ("id", id)).Body, "displayTitle"));
    }

    [Fact]
    public void BuyerEditActiveAndDeleteTouchOnlyBuyers()
    {
        var admin = Admin();
        string name = Unique("buyer");
        NewBuyer(admin, name);
        string id = ProfileID(name + "@x.test");
        // An edit with an empty username and a new address and city. The username is kept, the
        // older address stays in the buyer's list behind the new one, and the password still
        // works.
        admin.Ajax("/AdminBuyer/Create", ("profileID", id), ("username", ""), ("address", "8 Other"), ("cityID", "4"));
        string buyer = admin.Ajax("/AdminBuyer/GetBuyer", ("id", id)).Body;
        Assert.Equal(name, Field(buyer, "username"));
        Assert.Equal(new[] { "8 Other", "5 Block " + name }, Fields(buyer, "address"));
        Assert.Equal(id, site.Browser().ClientLogin(name + "@x.test", "Buy@123").Body);

        admin.Ajax("/AdminBuyer/MarkActiveBuyer", ("id", id), ("isActive", "false"));
        Assert.Contains("\"isActive\":false", Grid(admin, "/AdminBuyer/GetAllBuyers", name).Body);
        // A second order column is added through the extra pairs; the search must still find
        // exactly one row.
        Assert.Contains("\"recordsFiltered\":1", Grid(admin, "/AdminBuyer/GetAllBuyers", name, 0, 10, "email", "asc", ("columns[1][data]", "lastName"), ("order[1][column]", "1"), ("order[1][dir]", "asc")).Body);
        string adminID = ProfileID("admin@valbedex.local");
        // The seeded administrator's profile is not a buyer, so buyer deletion refuses it with 0.
        Is("data", "0", admin.Ajax("/AdminBuyer/DeleteBuyer", ("id", adminID)).Body);
        Is("data", "1", admin.Ajax("/AdminBuyer/DeleteBuyer", ("id", id)).Body);
        // Deleting the same buyer again reports 0.
        Is("data", "0", admin.Ajax("/AdminBuyer/DeleteBuyer", ("id", id)).Body);
        Assert.Contains("\"recordsFiltered\":0", Grid(admin, "/AdminBuyer/GetAllBuyers", name).Body);
    }

    [Fact]
    public void NewAdministratorSignsInAndUpdatesOwnProfile()
    {
        var admin = Admin();
        string name = Unique("adm");
        // Administrator endpoints report with a capitalised Result key.
        Is("Result", "1", admin.Ajax("/AdminUser/Create", ("profileID", "0"), ("username", name), ("password", "Adm@123"),
            ("firstName", "New"), ("lastName", "Admin"), ("email", name + "@x.test")).Body);
        Assert.Equal(name, Field(Grid(admin, "/AdminUser/GetAllAdmins", name).Body, "username"));

        var second = site.Browser();
        Assert.Contains("SUCCESS", second.SignInAdmin(name, "Adm@123").Body);
        string id = ProfileID(name + "@x.test");
        // The AdminUser page carries the signed-in administrator's own profile id in its profileID
        // field.
        Assert.Contains("name=\"profileID\" value=\"" + id + "\"", second.Get("/AdminUser").Body);
        string photo = second.Upload("/AdminUser/UploadProfilePic", "file", "me.png", Png).Body.Trim('"');
        Is("Result", "1", second.Ajax("/AdminUser/UpdateUserProfile", ("profileID", id), ("firstName", "Renamed"), ("profilePhoto", photo)).Body);
        // The site's Sql helper joins the row's columns with "|"; the last name stays "Admin"
        // because the update left it out.
        Assert.Equal("Renamed|Admin|" + photo, site.Sql("select firstName, lastName, profilePhoto from Profile where profileID = " + id));
        // The layout shows the new photo through its thumb-70 thumbnail.
        Assert.Contains("thumb-70/" + photo, second.Get("/AdminHome").Body);
    }

    [Fact]
    public void AdministratorPasswordActiveFlagAndDeleteGovernSignIn()
    {
        var admin = Admin();
        string name = Unique("adm");
        admin.Ajax("/AdminUser/Create", ("profileID", "0"), ("username", name), ("password", "Adm@123"), ("email", name + "@x.test"));
        string id = ProfileID(name + "@x.test");
        Assert.Equal("Adm@123", Field(admin.Ajax("/AdminUser/GetAdmin", ("id", id)).Body, "password"));
        // An empty password on edit keeps the old one, so signing in with Adm@123 still succeeds.
        admin.Ajax("/AdminUser/Create", ("profileID", id), ("username", name), ("password", ""), ("lastName", "Kept"));
        Assert.Contains("SUCCESS", site.Browser().SignInAdmin(name, "Adm@123").Body);
        // A non-empty password replaces the old one, which then fails.
        admin.Ajax("/AdminUser/Create", ("profileID", id), ("username", name), ("password", "New@123"));
        Assert.Contains("Login Error", site.Browser().SignInAdmin(name, "Adm@123").Body);

        // While inactive the administrator cannot sign in; reactivating restores access.
        Is("Result", "1", admin.Ajax("/AdminUser/MarkActiveAdmin", ("id", id), ("isActive", "false")).Body);
        Assert.Contains("Login Error", site.Browser().SignInAdmin(name, "New@123").Body);
        admin.Ajax("/AdminUser/MarkActiveAdmin", ("id", id), ("isActive", "true"));
        Assert.Contains("SUCCESS", site.Browser().SignInAdmin(name, "New@123").Body);

        string buyer = Unique("buyer");
        NewBuyer(admin, buyer);
        // MarkActiveAdmin refuses a buyer's profile with 0, since it is not an administrator.
        Is("Result", "0", admin.Ajax("/AdminUser/MarkActiveAdmin", ("id", ProfileID(buyer + "@x.test")), ("isActive", "false")).Body);
        // The first delete succeeds, a repeat reports 0, and sign-in then fails.
        Is("Result", "1", admin.Ajax("/AdminUser/DeleteAdmin", ("id", id)).Body);
        Is("Result", "0", admin.Ajax("/AdminUser/DeleteAdmin", ("id", id)).Body);
        Assert.Contains("Login Error", site.Browser().SignInAdmin(name, "New@123").Body);
    }

    [Fact]
    public void GridsPageSortAndSearch()
    {
        var admin = Admin();
        string prefix = Unique("grid");
        // Inserted out of order (b, c, a), so the sorted results below cannot simply follow
        // insertion order.
        foreach (var n in new[] { "b", "c", "a" })
        {
            admin.Ajax("/AdminCategory/AddNewCategory", ("categoryID", "0"), ("name", prefix + n), ("description", "d-" + n));
            NewBuyer(admin, prefix + n);
        }
        // Pages of two, sorted by name descending: the first page holds c and b, and the second,
        // from start 2, holds only a.
        var first = Grid(admin, "/AdminCategory/GetAllCategories", prefix, 0, 2, "name", "desc").Body;
        // recordsFiltered counts all three matches, not just the two on this page.
        Assert.Equal("3", Field(first, "recordsFiltered"));
        Assert.Equal(new[] { prefix + "c", prefix + "b" }, Fields(first, "name"));
        Assert.Equal(new[] { prefix + "a" }, Fields(Grid(admin, "/AdminCategory/GetAllCategories", prefix, 2, 2, "name", "desc").Body, "name"));
        // An unknown sort column is not an error; the first page comes back as a, b.
        Assert.Equal(new[] { prefix + "a", prefix + "b" }, Fields(Grid(admin, "/AdminCategory/GetAllCategories", prefix, 0, 2, "no-such-column", "asc").Body, "name"));
        // The search also matches descriptions: "d-c" finds category c; the prefix filter drops
        // rows from other tests that also match.
        Assert.Equal(new[] { prefix + "c" }, Fields(Grid(admin, "/AdminCategory/GetAllCategories", "d-c", 0, 10).Body, "name").Where(n => n.StartsWith(prefix)));

        // Buyers sort descending on last name, "Z" plus prefix plus letter, so c then b come
        // first.
        var buyers = Grid(admin, "/AdminBuyer/GetAllBuyers", prefix, 0, 2, "lastName", "desc").Body;
        Assert.Equal("3", Field(buyers, "recordsFiltered"));
        Assert.Equal(new[] { "Z" + prefix + "c", "Z" + prefix + "b" }, Fields(buyers, "lastName"));
    }

    [Fact]
    public void UnknownIdsGiveEmptyObjectsAndChangeNothing()
    {
        var admin = Admin();
        // Unknown ids return empty objects whose id member is 0, not an error.
        Assert.Equal("0", Field(admin.Ajax("/AdminCategory/GetCategory", ("id", Missing)).Body, "categoryID"));
        Assert.Equal("0", Field(admin.Ajax("/AdminSubCategory/GetSubCategory", ("id", Missing)).Body, "subCategoryID"));
        Assert.Equal("0", Field(admin.Ajax("/AdminCountry/GetCountry", ("id", Missing)).Body, "countryID"));
        Assert.Equal("0", Field(admin.Ajax("/AdminSeller/GetSeller", ("id", Missing)).Body, "sellerID"));
        Assert.Equal("0", Field(admin.Ajax("/AdminBuyer/GetBuyer", ("id", Missing)).Body, "profileID"));
        // An edit naming an unknown category id returns 0 rather than creating a category.
        Is("retVal", "0", admin.Ajax("/AdminCategory/AddNewCategory", ("categoryID", Missing), ("name", "x")).Body);
        Is("result", "0", admin.Ajax("/AdminCountry/EditCountryConfiguration", ("countryID", Missing), ("rate", "2")).Body);
    }

    [Fact]
    public void SignedOutVisitorGetsNoAdminPageOrChange()
    {
        var visitor = site.Browser();
        foreach (var path in new[] { "/AdminHome", "/AdminSubCategory", "/AdminSeller/Create", "/AdminUser" })
            Assert.Equal(302, visitor.Get(path).Status);
        string name = Unique("cat");
        // Signed-out Ajax posts get a reply carrying UserInfo instead of acting; the SQL checks
        // below confirm nothing was stored.
        Assert.Contains("UserInfo", visitor.Ajax("/AdminCategory/AddNewCategory", ("categoryID", "0"), ("name", name)).Body);
        Assert.Contains("UserInfo", visitor.Ajax("/AdminUser/Create", ("profileID", "0"), ("username", name), ("password", "x")).Body);
        Assert.Equal("0", site.Sql("select count(*) from Category where name = '" + name + "'"));
        Assert.Equal("0", site.Sql("select count(*) from Profile where username = '" + name + "'"));
    }
}
