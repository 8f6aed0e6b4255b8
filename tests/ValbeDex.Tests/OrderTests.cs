/*
 * Drives the order flows of the site end to end through signed-in and guest browsers, then checks
 * the JSON or HTML answers together with the database rows and mails behind them. Join makes a
 * fresh buyer or seller under a unique name, so tests sharing the Site collection never meet each
 * other's data. Meal, Order, OpenOrder and Place walk from a meal to an open cart order to a
 * placed order, and PlacedOrder bundles that path. Ids read from one answer feed the next call, so
 * each test's steps must run in their written order.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

namespace ValbeDex.Tests;

/// <summary>Carts, orders, coupons, notices, ratings, favourites.</summary>
[Collection("Site")]
public class OrderTests
{
    /// <summary>
    /// Shared fixture of the Site collection; every browser, SQL query and mail lookup goes through
    /// it.
    /// </summary>
    readonly SiteFixture site;

    public OrderTests(SiteFixture site) => this.site = site;

    /// <summary>
    /// Ok and No are the quoted "1" and "0" that answers carry for success and refusal, matched
    /// with Contains anywhere in a body; the paths are the list endpoints that Grid asks.
    /// </summary>
    const string Ok = "\"1\"", No = "\"0\"", SellerGrid = "/Seller/GetOrderHistory", BuyerGrid = "/Buyer/GetOrderHistory",
        FavouriteGrid = "/Buyer/GetAllFavourites", BuyerNotices = "/Buyer/GetNotifications", SellerNotices = "/Seller/GetNotifications";

    /// <summary>
    /// Posts an Ajax request and keeps only the body, since most checks here look at the answer's
    /// text.
    /// </summary>
    static string J(Browser b, string path, params (string, string)[] fields) => b.Ajax(path, fields).Body;

    /// <summary>
    /// A joined user with its own browser session, profile id and email, plus the display name that
    /// grids and notices show: the kitchen title for a seller, first and last name for a buyer.
    /// </summary>
    class Person { public Browser B; public string Id, Email, Name; }

    /// <summary>Joins, signs in and fills in the profile (a seller names the kitchen).</summary>
    Person Join(string tag, bool seller)
    {
        var b = site.Browser();
        // The tag plus eight hex digits of a new GUID, e.g. "cks" becomes something like
        // "cks1a2b3c4d"; it serves as username, mail prefix and part of the display name, which
        // keeps every search in a test down to its own rows.
        string unique = tag + Guid.NewGuid().ToString("N").Substring(0, 8), email = unique + "@orders.test";
        // The body of the join answer is taken as the new profile id, and later calls pass it as
        // profileID.
        string id = b.Join(email, unique, "Secret1", seller).Body;
        SignIn(b, email);
        // Saving the profile stores the names that Name repeats, and grids and notices are later
        // searched for exactly these texts.
        if (seller)
            b.Ajax("/Seller/SaveSellerPersonalInfo", ("profileID", id), ("User.isSeller", "true"), ("User.firstName", "Chef"),
                ("User.email", email), ("address.address", "1 Kitchen Road"), ("displayTitle", unique + " Kitchen"));
        else
            b.Ajax("/Buyer/SaveBuyerProfile", ("profileID", id), ("firstName", "Bea"), ("lastName", unique), ("email", email), ("username", unique));
        return new Person { B = b, Id = id, Email = email, Name = seller ? unique + " Kitchen" : "Bea " + unique };
    }

    /// <summary>
    /// Every user here shares the password set in Join; any status other than 200 fails the test at
    /// once.
    /// </summary>
    static void SignIn(Browser b, string email) =>
        Assert.Equal(200, b.ClientLogin(email, "Secret1").Status);

    /// <summary>
    /// Creates an active meal and returns the answer body, which callers use as the meal id.
    /// </summary>
    static string Meal(Person seller, string title, string price) =>
        J(seller.B, "/Seller/CreateFoodItem", ("profileID", seller.Id), ("title", title), ("price", price), ("isActive", "true"));

    /// <summary>
    /// Current local time in ticks, passed where a page takes the client's time, e.g. to date an
    /// order or a notice.
    /// </summary>
    static string Now => DateTime.Now.Ticks.ToString();

    /// <summary>The meal page's order form (buyer "0": a guest).</summary>
    static string Order(Browser b, string buyer, Person seller, string meal, int quantity, DateTime? date = null) =>
        J(b, "/Home/AddMealtoCart", ("buyerProfileID", buyer), ("sellerProfileID", seller.Id), ("orderItems[0].mealID", meal), ("orderItems[0].quantity", quantity.ToString()),
            ("PickUpDate", "2030-05-04"), ("PickUpTime", "12:30"), ("dateTimeTick", date.HasValue ? date.Value.Ticks.ToString() : Now));

    /// <summary>
    /// Asks for the buyer's open cart order with this seller; when there is none, the answer holds
    /// an empty result list.
    /// </summary>
    static string OpenOrder(Person buyer, Person seller) =>
        J(buyer.B, "/Home/GetBuyerOrderBySeller", ("sellerID", seller.Id), ("buyerID", buyer.Id), ("dateTimeTick", Now));

    /// <summary>
    /// Value of the first "field":digits pair, e.g. {"orderID":42,...} with field orderID gives
    /// "42"; a null value such as "orderID":null is skipped, and with no match the result is an
    /// empty string.
    /// </summary>
    static string First(string json, string field) => Regex.Match(json, "\"" + field + "\":(\\d+)").Groups[1].Value;

    /// <summary>
    /// orderItemID of the first item with this title; it relies on title, quantity and orderItemID
    /// being serialized side by side in that order, and gives an empty string otherwise.
    /// </summary>
    static string Item(string order, string title) => Regex.Match(order, "\"title\":\"" + title + "\",\"quantity\":\\d+,\"orderItemID\":(\\d+)").Groups[1].Value;

    /// <summary>
    /// Moves the order to status 1, which the tests read back as Placed.
    /// </summary>
    static string Place(Person buyer, string order) =>
        J(buyer.B, "/Home/UpdateOrderStatus", ("orderID", order), ("statusID", "1"), ("dateTimeTick", Now));

    /// <summary>
    /// Orders Biryani 1 × 12.5 and Korma 2 × 9 from the seller, takes the first order id that
    /// OpenOrder lists, places that order and returns its id.
    /// </summary>
    string PlacedOrder(Person buyer, Person seller)
    {
        Order(buyer.B, buyer.Id, seller, Meal(seller, "Biryani", "12.5"), 1);
        Order(buyer.B, buyer.Id, seller, Meal(seller, "Korma", "9"), 2);
        string order = First(OpenOrder(buyer, seller), "orderID");
        Assert.Contains(Ok, Place(buyer, order));
        return order;
    }

    /// <summary>A grid page as site.js asks for it; owner is its filter.</summary>
    static string Grid(Browser b, string url, (string, string) owner, string search = "", int start = 0, int length = 10, string sort = null, string dir = "asc", string statusID = "") =>
        J(b, url, ("draw", "1"), ("start", start.ToString()), ("length", length.ToString()), ("search[value]", search), ("columns[0][data]", sort ?? "x"),
            ("order[0][column]", sort == null ? "9" : "0"), ("order[0][dir]", dir), owner, ("statusID", statusID));

    /// <summary>
    /// Sends a plain GET through the Browser's HttpClient, read by reflection from its non-public
    /// field, so the test sees the status code and reason phrase of the response, which carry the
    /// coupon check's refusal text.
    /// </summary>
    static (int, string) Reason(Browser b, string path)
    {
        // If Browser has no non-public instance field named client, GetField returns null and the
        // call throws.
        var client = (HttpClient)typeof(Browser).GetField("client", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(b);
        using (var response = client.GetAsync(path).Result)
            return ((int)response.StatusCode, response.ReasonPhrase);
    }

    /// <summary>
    /// Takes the first absolute href in the mail that contains RedirectToOrder and keeps only its
    /// path and query, so a test browser can request it; a mail without such a link makes the Uri
    /// constructor throw.
    /// </summary>
    static string Link(string mail) => new Uri(Regex.Match(mail, "href=\"(http[^\"]*RedirectToOrder[^\"]*)\"").Groups[1].Value).PathAndQuery;

    /// <summary>A new coupon of the person, valid until expiry (SQL).</summary>
    string Offer(Person to, string expiry)
    {
        // C plus eight hex digits of a new GUID, so each coupon code is unique.
        string code = "C" + Guid.NewGuid().ToString("N").Substring(0, 8);
        // Inserts the coupon, then links it to the person through UserOffer by selecting the new
        // OfferID back by code; expiry goes in as SQL text, so callers pass a quoted date or NULL.
        site.Sql("insert into Offer (coupon) values ('" + code + "'); insert into UserOffer (OfferID, profileID, expiryDate) select OfferID, " + to.Id + ", " + expiry +
            " from Offer where coupon = '" + code + "'");
        return code;
    }

    /// <summary>
    /// Posts the seller's status change and returns the whole page, because callers check both the
    /// body and the status code (401 without session, 400 for other users or unknown orders).
    /// </summary>
    static Page Status(Browser b, string order, string status) => b.Post("/Seller/OrderStatusUpdate", ("orderID", order), ("orderStatusTypeID", status));

    /// <summary>
    /// Single throws unless exactly one mail to the person contains the subject, so a repeated mail
    /// fails the test.
    /// </summary>
    string Mail(Person to, string subject) => site.MailsTo(to.Email).Single(m => m.Contains(subject));

    /// <summary>
    /// The seller's orders as buyer:status pairs joined by commas, with none where no buyer is set;
    /// an unclaimed guest cart reads none:0 and, once claimed, buyerId:1.
    /// </summary>
    string Orders(Person seller) =>
        site.Sql("select group_concat(IFNULL(buyerProfileID, 'none') || ':' || orderStatusID) from Orders where sellerProfileID = " + seller.Id);

    [Fact]
    public void SessionCartCountShowsOnHomeAndSellerPages()
    {
        var b = Join("cart", false).B;
        // Four additions are accepted, yet both pages below count 3 items; the package without
        // PackageStartDate is refused with 400.
        foreach (var (meal, deal, package) in new[] { ("11", "false", "false"), ("12", "false", "false"), ("3", "true", "false"), ("4", "false", "true") })
            Assert.Equal(200, b.Post("/Home/AddCartItems", ("mealID", meal), ("isDeal", deal), ("isPackage", package), ("PackageStartDate", "2030-05-04")).Status);
        Assert.Equal(400, b.Post("/Home/AddCartItems", ("mealID", "5"), ("isDeal", "false"), ("isPackage", "true")).Status);

        Assert.Contains("3 item(s) in the cart", b.Get("/").Body);
        Assert.Contains("Cart: 3 item(s)", b.Get("/Seller").Body);
    }

    [Fact]
    public void BuyerFillsTheOrderCartAndPlacesTheOrder()
    {
        Person seller = Join("cks", true), buyer = Join("ckb", false);
        var b = buyer.B;
        string biryani = Meal(seller, "Biryani", "12.5"), korma = Meal(seller, "Korma", "9");
        Assert.Contains("Order now", b.Get("/Home/MealDetail?id=" + biryani + "&seller=" + seller.Id).Body);
        Assert.Contains(Ok, Order(b, buyer.Id, seller, biryani, 2));
        Order(b, buyer.Id, seller, korma, 1);
        Order(b, buyer.Id, seller, biryani, 1);

        // Price 46.5 = Biryani 2 × 12.5 + Korma 1 × 9 + Biryani 1 × 12.5, so all three additions
        // landed in one order.
        string open = OpenOrder(buyer, seller), order = First(open, "orderID");
        Assert.Contains("\"price\":\"46.5\"", open);
        Assert.Contains("name=\"buyerID\" value=\"" + buyer.Id + "\"", b.Get("/Home/CheckOut").Body);
        string cart = J(b, "/Home/GetBuyerCheckOutOrders", ("buyerID", buyer.Id), ("dateTimeTick", Now));

        // Korma goes from 1 to 3 with empty price fields, and the new total 64.5 = 3 × 12.5 + 3 ×
        // 9 is worked out by the site.
        Assert.Contains(Ok, J(b, "/Home/ChangeItemQuantity", ("id", Item(cart, "Korma")), ("quantity", "3"), ("price", ""), ("totalPrice", "")));
        Assert.Contains("\"price\":\"64.5\"", OpenOrder(buyer, seller));
        // Item returns the first Biryani line; the stored price of 27 checked below is Korma 3 × 9
        // alone, so both Biryani additions shared this one order item.
        Assert.Contains(Ok, J(b, "/Home/DeleteMealItem", ("buyerID", buyer.Id), ("orderItemID", Item(cart, "Biryani"))));

        Assert.Contains(Ok, J(b, "/Home/AddBuyerDeliveryAddress", ("profileID", buyer.Id), ("address", "5 Palm Street"), ("cityID", "3"), ("countryID", "2")));
        Assert.Contains("5 Palm Street", J(b, "/Home/GetBuyerAddress", ("buyerID", buyer.Id), ("dateTimeTick", Now)));
        // The delivery price of 5 is stored with the address and comment but is not part of the
        // order price of 27.
        Assert.Contains(Ok, J(b, "/Home/AddOrderDeliveryAddress", ("uadd[0].orderID", order), ("address", "5 Palm Street"), ("comment", "Ring twice"), ("price", "5")));
        Assert.Contains(Ok, Place(buyer, order));

        string detail = J(b, "/Home/GetOrderDetails", ("id", order));
        Assert.Contains("\"statusName\":\"Placed\"", detail);
        Assert.Contains("\"deliveryAddress\":\"5 Palm Street\",\"comment\":\"Ring twice\",\"deliveryPrice\":\"5\"", detail);
        // Price 27, status 1 and exactly one status history row, written by Place.
        Assert.Equal("27|1|1", site.Sql("select price, orderStatusID, (select count(*) from OrderStatusHistory h where h.orderID = o.orderID) from Orders o where orderID = " + order));

        // A second cart order after the placed one; deleting it leaves no open order with this
        // seller.
        Order(b, buyer.Id, seller, korma, 1);
        string second = First(OpenOrder(buyer, seller), "orderID");
        Assert.Contains(Ok, J(b, "/Home/DeleteMeal", ("buyerID", buyer.Id), ("orderID", second)));
        Assert.Contains("\"result\":[]", OpenOrder(buyer, seller));
    }

    [Fact]
    public void CartChangesOfOthersOrOfPlacedOrdersChangeNothing()
    {
        Person seller = Join("ces", true), buyer = Join("ceb", false), other = Join("ceo", false);
        // A placed order and, beside it, a new open order holding Dal 1 × 4.
        string placed = PlacedOrder(buyer, seller);
        Order(buyer.B, buyer.Id, seller, Meal(seller, "Dal", "4"), 1);
        string open = OpenOrder(buyer, seller), openID = First(open, "orderID");

        // The other buyer sees no open order and can change none of the first buyer's items or
        // orders, even when posting the first buyer's id as buyerID.
        Assert.Contains("\"result\":[]", OpenOrder(other, seller));
        Assert.Contains(No, J(other.B, "/Home/DeleteMealItem", ("buyerID", other.Id), ("orderItemID", First(open, "orderItemID"))));
        Assert.Contains(No, J(other.B, "/Home/DeleteMeal", ("buyerID", other.Id), ("orderID", openID)));
        Assert.Contains(No, J(other.B, "/Home/DeleteMeal", ("buyerID", buyer.Id), ("orderID", openID)));
        Assert.Contains(No, J(other.B, "/Home/DeleteMealItem", ("buyerID", buyer.Id), ("orderItemID", First(open, "orderItemID"))));
        Assert.Contains("\"result\":[]", J(other.B, "/Home/GetBuyerOrderBySeller", ("sellerID", seller.Id), ("buyerID", buyer.Id), ("dateTimeTick", Now)));
        // A placed order can no longer be deleted from the cart, and an unknown id gets No or a
        // null order.
        Assert.Contains(No, J(buyer.B, "/Home/DeleteMeal", ("buyerID", buyer.Id), ("orderID", placed)));
        Assert.Contains(No, Place(buyer, "987654"));
        Assert.Contains(No, J(buyer.B, "/Home/ChangeItemQuantity", ("id", "987654"), ("quantity", "2"), ("price", "1"), ("totalPrice", "2")));
        Assert.Contains("\"orderID\":null", J(buyer.B, "/Home/GetOrderDetails", ("id", "987654")));
        // The open order is untouched: not deleted, still at status 0, with its one item.
        Assert.Equal("0|0|1", site.Sql("select isDeleted, orderStatusID, (select count(*) from OrderItem i where i.orderID = o.orderID) from Orders o where orderID = " + openID));
        // A browser without session gets a sign-in prompt instead of the checkout form.
        Assert.Contains("Sign in</a> to check out", site.Browser().Get("/Home/CheckOut").Body);
    }

    [Fact]
    public void GuestOrdersAreClaimedAtSignInWithNoticeAndMails()
    {
        Person seller = Join("gus", true), buyer = Join("gub", false);
        string meal = Meal(seller, "Guest pie", "7");
        var guest = site.Browser();
        Assert.Contains("Order now", guest.Get("/Home/MealDetail?id=" + meal + "&seller=" + seller.Id).Body);
        // Buyer "0" marks a guest; the order is stored with no buyer at status 0, and merely
        // opening the sign-in page claims nothing.
        Assert.Contains(Ok, Order(guest, "0", seller, meal, 2));
        Assert.Equal("none:0", Orders(seller));
        Assert.Contains("Please sign in", guest.Get("/Home/Index?Page=SignIn").Body);
        Assert.Equal("none:0", Orders(seller));

        // Signing in and then loading /Seller claims the guest order: it gets the buyer and status
        // 1, the seller gets a notice with the order number, and the buyer's mail shows an amount
        // of 7 × 2 = 14.
        SignIn(guest, buyer.Email);
        Assert.Equal(200, guest.Get("/Seller").Status);
        Assert.Equal(buyer.Id + ":1", Orders(seller));
        Assert.Equal("A new order has been placed with order Number : " + site.Sql("select orderNumber from Orders where sellerProfileID = " + seller.Id),
            site.Sql("select notice from Notification where senderID = " + buyer.Id + " and receiverID = " + seller.Id));
        var mail = Mail(buyer, "Allano New Order");
        Assert.Contains("Guest pie</td><td>2</td>", mail);
        Assert.Contains("Amount: 14", mail);
        Assert.Single(site.MailsTo(seller.Email), m => m.Contains("Allano New Order"));

        // A second visit to /Seller sends no second mail to the seller, so the claim happens once.
        guest.Get("/Seller");
        Assert.Single(site.MailsTo(seller.Email), m => m.Contains("Allano New Order"));
    }

    [Fact]
    public void GuestOrderIsClaimedOnTheHomePageOnlyOnceSignedIn()
    {
        Person seller = Join("ghs", true), buyer = Join("ghb", false);
        var guest = site.Browser();
        Order(guest, "0", seller, Meal(seller, "Soup", "3"), 1);
        // The home page claims nothing for a guest; after sign-in the same page shows the
        // dashboard and claims the order.
        guest.Get("/");
        Assert.Equal("none:0", Orders(seller));

        SignIn(guest, buyer.Email);
        Assert.Contains("My dashboard", guest.Get("/").Body);
        Assert.Equal(buyer.Id + ":1", Orders(seller));
    }

    [Fact]
    public void CouponCheckGivesTheBuyersOfferOrTellsWhyNot()
    {
        Person buyer = Join("cpe", false), other = Join("cpo", false);
        // A valid coupon, an expired one of the same buyer, and one of another buyer with no
        // expiry at all.
        string check = "/Home/CheckCouponExist?Coupon=", valid = Offer(buyer, "'2099-01-01'"), expired = Offer(buyer, "'2020-01-01'"), others = Offer(other, "NULL");
        var page = buyer.B.Get(check + valid);
        Assert.Equal(200, page.Status);
        // A valid code is answered with its OfferID as the body.
        Assert.Equal(site.Sql("select OfferID from Offer where coupon = '" + valid + "'"), page.Body);

        // Each refusal is a 400 whose reason phrase says why; the other buyer's coupon is refused
        // here but accepted for its owner, whose NULL expiry does not count as expired.
        Assert.Equal((400, "Offer has been expired."), Reason(buyer.B, check + expired));
        Assert.Equal((400, "Offer does not exist for current user."), Reason(buyer.B, check + others));
        Assert.Equal((400, "Invalid Coupon."), Reason(buyer.B, check + "none" + others));
        Assert.Equal(200, other.B.Get(check + others).Status);
        // Without a session the check answers 401 and does not redirect.
        page = site.Browser().Get(check + others);
        Assert.Equal(401, page.Status);
        Assert.Null(page.Location);
    }

    [Fact]
    public void OrderNoticeReachesTheSellerAndIsMarkedRead()
    {
        Person seller = Join("nts", true), buyer = Join("ntb", false);
        string note = "No nuts please " + buyer.Id;
        Assert.Contains("Send the chef a note", buyer.B.Get("/Home/CheckOut").Body);
        // The buyer's note, sent with isSeller true, lands on the seller's dashboard notice and in
        // the seller's notice grid.
        Assert.Contains(Ok, J(buyer.B, "/Home/AddOrderNotice", ("senderID", buyer.Id), ("receiverID", seller.Id), ("isSeller", "true"),
            ("title", "About my order"), ("notice", note), ("noticeDateTicks", Now)));

        var s = seller.B;
        var owner = ("profileID", seller.Id);
        Assert.Contains(note, J(s, "/Seller/GetSellerDashboardNotice"));
        string grid = Grid(s, SellerNotices, owner, note);
        Assert.Contains("\"title\":\"About my order\"", grid);
        Assert.Contains("\"senderName\":\"" + buyer.Name + "\"", grid);
        // MarkNoitceRead sets isRead for the notice id taken from the grid, and answers No for an
        // unknown id.
        Assert.Contains(Ok, J(s, "/Home/MarkNoitceRead", ("id", First(grid, "notificationID")), ("isSeller", "true")));
        Assert.Contains("\"isRead\":true", Grid(s, SellerNotices, owner, note));
        Assert.Contains(No, J(s, "/Home/MarkNoitceRead", ("id", "987654"), ("isSeller", "true")));
        // The buyer's browser, asking with the seller's profileID, sees none of the seller's
        // notices.
        Assert.DoesNotContain(note, Grid(buyer.B, SellerNotices, owner, note));
    }

    [Fact]
    public void SellerSeesOrdersAndChangesTheirStatus()
    {
        Person seller = Join("sos", true), buyer = Join("sob", false);
        string order = PlacedOrder(buyer, seller);
        var s = seller.B;
        var owner = ("sellerID", seller.Id);
        s.Get("/Seller");

        // The received page lists the placed order with a link to its detail, and the history page
        // is filtered to this seller, shows Dispatched and no >Placed< entry.
        string received = s.Get("/Seller/OrderReceived").Body;
        Assert.Contains("<p>1 order(s)</p>", received);
        Assert.Contains("/Seller/OrderDetail/" + order, received);
        Assert.Contains("Order " + order, s.Get("/Seller/OrderDetail/" + order).Body);
        string history = s.Get("/Seller/SellerOrders").Body;
        Assert.Contains("data-filters='{\"sellerID\":\"" + seller.Id + "\"}'", history);
        Assert.Contains("Dispatched", history);
        Assert.DoesNotContain(">Placed<", history);

        // Status 5 is Dispatched: the update answers true, the order takes status 5, and the
        // newest history row names the seller as the one who changed it.
        Assert.Equal("true", Status(s, order, "5").Body);
        Assert.Equal("5|" + seller.Id, site.Sql("select o.orderStatusID, h.profileID from Orders o join OrderStatusHistory h on h.orderID = o.orderID where o.orderID = " + order +
            " order by h.orderStatusHistoryID desc limit 1"));
        Assert.Contains("\"statusName\":\"Dispatched\"", Grid(s, SellerGrid, owner));
        // The change reaches the buyer's notices and sends a status mail to each side.
        Assert.Contains("has been changed to Dispatched", Grid(buyer.B, BuyerNotices, ("profileID", buyer.Id), "Dispatched"));
        foreach (var to in new[] { buyer, seller })
            Assert.Contains("The status of your order is now: Dispatched.", Mail(to, "Allano Order Status Change"));
        // The buyer's own order page shows the new status.
        Assert.Contains("Dispatched", buyer.B.Get("/Seller/MyOrder").Body);
    }

    [Fact]
    public void OrderMailLinkOpensTheRightPageForTheRightUser()
    {
        Person seller = Join("rls", true), buyer = Join("rlb", false);
        string order = PlacedOrder(buyer, seller);
        // Status 3 sends the status mail to both sides, each mail carrying a RedirectToOrder link.
        Status(seller.B, order, "3");
        string sellerLink = Link(Mail(seller, "Allano Order Status Change"));
        string buyerLink = Link(Mail(buyer, "Allano Order Status Change"));

        // A link sends its owner to /Seller, which then offers the order page of that role; the
        // buyer following the seller's link, or a browser without session, is sent to sign in.
        Assert.EndsWith("/Seller", seller.B.Get(sellerLink).Location);
        Assert.Contains("Go to OrderReceived", seller.B.Get("/Seller").Body);
        Assert.EndsWith("/Seller", buyer.B.Get(buyerLink).Location);
        Assert.Contains("Go to MyOrder", buyer.B.Get("/Seller").Body);
        Assert.Contains("SignIn", buyer.B.Get(sellerLink).Location);
        Assert.Contains("SignIn", site.Browser().Get(buyerLink).Location);
    }

    [Fact]
    public void SellerOrderListsFilterPageAndRefuseStrangers()
    {
        Person seller = Join("sfs", true), buyer = Join("sfb", false), other = Join("sfo", false);
        string recent = PlacedOrder(buyer, seller);
        // This order is dated ten days back through dateTimeTick, so the date filters can tell the
        // two orders apart.
        Order(other.B, other.Id, seller, Meal(seller, "Old dish", "2"), 1, DateTime.Now.AddDays(-10));
        string old = First(OpenOrder(other, seller), "orderID");
        Place(other, old);
        var s = seller.B;
        var owner = ("sellerID", seller.Id);

        // DateFilter 1 keeps both orders, DateFilter 3 drops the one ten days old, and no order
        // matches CountryID 3.
        Assert.Contains("<p>2 order(s)</p>", s.Get("/Seller/OrderReceived?DateFilter=1").Body);
        string week = s.Get("/Seller/OrderReceived?DateFilter=3").Body;
        Assert.Contains("<p>1 order(s)</p>", week);
        Assert.Contains("/Seller/OrderDetail/" + recent + "\"", week);
        Assert.Contains("<p>0 order(s)</p>", s.Get("/Seller/OrderReceived?CountryID=3").Body);
        // With one order a page, page 2 holds the older order, so newer orders come first.
        string second = s.Get("/Seller/OrderReceivedResults?PageSize=1&pageIndex=2").Body;
        Assert.Contains("/Seller/OrderDetail/" + old + "\"", second);
        Assert.DoesNotContain("/Seller/OrderDetail/" + recent + "\"", second);

        // The grid finds the other buyer's order by buyer name and none at status 5; start 1 with
        // length 1 gives one row out of two.
        Assert.Contains("\"recordsFiltered\":1", Grid(s, SellerGrid, owner, other.Name));
        Assert.Contains("\"recordsFiltered\":0", Grid(s, SellerGrid, owner, statusID: "5"));
        string page = Grid(s, SellerGrid, owner, start: 1, length: 1);
        Assert.Contains("\"recordsFiltered\":2", page);
        Assert.Single(Regex.Matches(page, "\"orderID\":").Cast<Match>());

        // Without a session the status change gets 401, and another buyer gets 400; a buyer using
        // this seller's filter sees nothing.
        var stranger = site.Browser();
        Assert.Equal(401, stranger.Get("/Seller/MyOrder").Status);
        Assert.Equal(401, Status(stranger, recent, "7").Status);
        Assert.Equal(400, Status(other.B, recent, "7").Status);
        Assert.Contains("\"recordsFiltered\":0", Grid(other.B, SellerGrid, owner));
        // Two columns and two order entries in one request still list both orders.
        Assert.Contains("\"recordsFiltered\":2", J(s, SellerGrid, ("draw", "1"), ("start", "0"), ("length", "9"), ("search[value]", ""), ("columns[0][data]", "a"), ("columns[1][data]", "b"), ("order[0][column]", "0"), ("order[1][column]", "1")));
        // An unknown order is refused with 400; the checks after it show the refusals changed no
        // status and wrote no history.
        Assert.Equal(400, Status(s, "987654", "7").Status);
        Assert.Equal("1", site.Sql("select orderStatusID from Orders where orderID = " + recent));
        Assert.Equal("0", site.Sql("select count(*) from OrderStatusHistory where orderID = 987654"));
    }

    [Fact]
    public void BuyerSeesOrdersAndRatesThem()
    {
        Person seller = Join("bos", true), buyer = Join("bob", false);
        string order = PlacedOrder(buyer, seller);
        var b = buyer.B;
        var owner = ("buyerID", buyer.Id);
        Assert.Contains("data-filters='{\"buyerID\":\"" + buyer.Id + "\"}'", b.Get("/Buyer/BuyerOrders").Body);
        Assert.Contains("Order " + order, b.Get("/Buyer/OrderDetail/" + order).Body);
        Assert.Contains("\"displayTitle\":\"" + seller.Name + "\"", Grid(b, BuyerGrid, owner));

        // Rating 4 is stored on the order and shows in the order grid and the dashboard orders.
        Assert.Contains(Ok, J(b, "/Buyer/AddOrderRating", ("orderID", order), ("buyerID", buyer.Id), ("rating", "4")));
        Assert.Contains("\"rating\":4", Grid(b, BuyerGrid, owner));
        string dashboard = J(b, "/Buyer/GetBuyerDashboardOrders");
        Assert.Contains("\"orderID\":" + order, dashboard);
        Assert.Contains("\"rating\":4", dashboard);
    }

    [Fact]
    public void BuyerOrderListsSortRefuseOthersRatingsAndStrangers()
    {
        Person first = Join("bsa", true), second = Join("bsz", true), buyer = Join("bsb", false);
        // Two placed orders, from sellers whose titles begin bsa and bsz, plus an open cart order
        // that the grid must not count.
        string a = PlacedOrder(buyer, first), z = PlacedOrder(buyer, second);
        Order(buyer.B, buyer.Id, first, Meal(first, "Cart only", "1"), 1);
        var owner = ("buyerID", buyer.Id);

        // Sorting by displayTitle puts the bsa seller's order first ascending and the bsz one
        // first descending; searching by the second seller's name finds one.
        string asc = Grid(buyer.B, BuyerGrid, owner, sort: "displayTitle", dir: "asc");
        Assert.Contains("\"recordsFiltered\":2", asc);
        Assert.Equal(a, First(asc, "orderID"));
        Assert.Equal(z, First(Grid(buyer.B, BuyerGrid, owner, sort: "displayTitle", dir: "desc"), "orderID"));
        Assert.Contains("\"recordsFiltered\":1", Grid(buyer.B, BuyerGrid, owner, second.Name));

        var other = Join("bso", false);
        // Another buyer cannot rate the order, neither under its own id nor the owner's, and the
        // rating stays empty in the database.
        Assert.Contains(No, J(other.B, "/Buyer/AddOrderRating", ("orderID", a), ("buyerID", other.Id), ("rating", "1")));
        Assert.Contains(No, J(other.B, "/Buyer/AddOrderRating", ("orderID", a), ("buyerID", buyer.Id), ("rating", "1")));
        // Other buyers and browsers without session see no orders of this buyer, and the orders
        // page sends a browser without session to /.
        Assert.Contains("\"recordsFiltered\":0", Grid(other.B, BuyerGrid, owner));
        Assert.DoesNotContain("\"orderID\"", Grid(site.Browser(), BuyerGrid, owner));
        Assert.Contains("\"orderResult\":[]", J(other.B, "/Buyer/GetBuyerDashboardOrders"));
        Assert.Equal("", site.Sql("select rating from Orders where orderID = " + a));
        Assert.Equal("/", site.Browser().Get("/Buyer/BuyerOrders").Location);
    }

    [Fact]
    public void BuyerKeepsFavouriteChefsOnceSearchedAndPaged()
    {
        Person first = Join("fpa", true), second = Join("fpz", true), buyer = Join("fpb", false);
        var b = buyer.B;
        var owner = ("buyerID", buyer.Id);
        Assert.Contains("Add to my favourites", b.Get("/Home/ChefDetail/" + first.Id).Body);
        // Adding a favourite answers 1 the first time and 0 on a repeat, leaving two rows.
        foreach (var seller in new[] { first, second })
            Assert.Contains("\"favouritesResult\":\"1\"", J(b, "/Buyer/AddFavourites", ("sellerID", seller.Id), ("buyerID", buyer.Id)));
        Assert.Contains("\"favouritesResult\":\"0\"", J(b, "/Buyer/AddFavourites", ("sellerID", first.Id), ("buyerID", buyer.Id)));
        Assert.Equal("2", site.Sql("select count(*) from UserFavourites where buyerID = " + buyer.Id));
        Assert.Contains("\"displayTitle\":\"" + second.Name + "\"", J(b, "/Buyer/GetBuyerFavourites"));
        Assert.Contains("data-url=\"/Buyer/GetAllFavourites\"", b.Get("/Buyer/Favourites").Body);

        // A search by the second chef's name finds only that row; start 1 with length 1 gives the
        // second favourite, so the first one comes first.
        string found = Grid(b, FavouriteGrid, owner, second.Name);
        Assert.Contains("\"recordsFiltered\":1", found);
        Assert.Contains("\"sellerID\":" + second.Id, found);
        Assert.Contains("\"recordsFiltered\":0", Grid(b, FavouriteGrid, owner, "no such chef"));
        string page = Grid(b, FavouriteGrid, owner, start: 1, length: 1);
        Assert.Contains("\"recordsFiltered\":2", page);
        Assert.Contains("\"sellerID\":" + second.Id, page);
        Assert.DoesNotContain("\"sellerID\":" + first.Id, page);
        // A browser without session gets no favourites at all.
        Assert.Contains("\"favouritesResult\":[]", J(site.Browser(), "/Buyer/GetBuyerFavourites"));
        Assert.Contains("\"recordsFiltered\":0", Grid(site.Browser(), FavouriteGrid, owner));
    }

    [Fact]
    public void BuyerReadsNotifications()
    {
        Person seller = Join("bns", true), buyer = Join("bnb", false);
        // Status 4 (Preparing) creates a status notice, and the seller sends a note that names the
        // order number, so two notices mention the number.
        string order = PlacedOrder(buyer, seller), number = site.Sql("select orderNumber from Orders where orderID = " + order);
        Status(seller.B, order, "4");
        seller.B.Ajax("/Home/AddOrderNotice", ("senderID", seller.Id), ("receiverID", buyer.Id), ("isSeller", "false"),
            ("title", "Ready soon"), ("notice", "Order " + number + " is in the oven"), ("noticeDateTicks", Now));
        var b = buyer.B;
        var owner = ("profileID", buyer.Id);

        Assert.Contains("data-url=\"/Buyer/GetNotifications\"", b.Get("/Buyer/Notification").Body);
        Assert.Contains("has been changed to Preparing", J(b, "/Buyer/GetBuyerDashboardNotice"));
        Assert.Contains("\"recordsFiltered\":2", Grid(b, BuyerNotices, owner, number));
        string oven = Grid(b, BuyerNotices, owner, "is in the oven");
        Assert.Contains("\"displayTitle\":\"Ready soon\"", oven);
        // With one row a page sorted by displayTitle, descending shows the note titled Ready soon
        // and ascending the status notice.
        Assert.Contains("Ready soon", Grid(b, BuyerNotices, owner, number, length: 1, sort: "displayTitle", dir: "desc"));
        Assert.Contains("changed to Preparing", Grid(b, BuyerNotices, owner, number, length: 1, sort: "displayTitle", dir: "asc"));
        // Without a session, the dashboard notices and the grid come back empty and the notice
        // page redirects to /.
        Assert.Contains("\"noticeResult\":[]", J(site.Browser(), "/Buyer/GetBuyerDashboardNotice"));
        Assert.Contains("\"recordsFiltered\":0", Grid(site.Browser(), BuyerNotices, owner, "is in the oven"));
        Assert.Equal("/", site.Browser().Get("/Buyer/Notification").Location);
    }
}
