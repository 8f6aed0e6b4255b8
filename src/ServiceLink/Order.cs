/*
 * Reads and writes orders and their items through the Db helper, and wraps each synchronous result
 * in a completed Task. Select and From make up the shared projection for order reads, with buyer
 * and seller names joined in; Search, Detail and the dashboard and cart queries each add their own
 * WHERE clause to them. An order with status 0 is the buyer's open cart with one seller:
 * AddEditOrder finds or creates it and merges items into it. Each item change that can alter
 * totals ends with UpdatePrice, so Orders.price stays the sum of item totals. Order removals set
 * isDeleted rather than deleting rows.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    /// <summary>Orders. An order with orderStatusID 0 is an open cart order; the order lists show placed orders only (status > 0).</summary>
    public static class Order
    {
        /// <summary>
        /// The name columns trim the joined first and last names, so a profile with no last name
        /// gives just the first name, and a missing profile gives an empty string.
        /// </summary>
        internal const string Select = @"SELECT o.orderID, o.orderNumber, o.buyerProfileID, o.sellerProfileID, o.orderDate, o.price, o.orderStatusID,
  st.statusName, o.rating, o.deliveryAddress, o.comment, o.deliveryPrice, o.PickUpDate, o.PickUpTime, o.countryID, s.displayTitle,
  TRIM(IFNULL(b.firstName, '') || ' ' || IFNULL(b.lastName, '')) AS buyerName, TRIM(IFNULL(sp.firstName, '') || ' ' || IFNULL(sp.lastName, '')) AS sellerName";

        /// <summary>
        /// LEFT JOINs keep an order in the results even when its status, buyer or seller row is
        /// missing; those columns then come back NULL.
        /// </summary>
        internal const string From = @" FROM Orders o LEFT JOIN OrderStatusType st ON st.orderStatusID = o.orderStatusID
  LEFT JOIN Profile b ON b.profileID = o.buyerProfileID LEFT JOIN Profile sp ON sp.profileID = o.sellerProfileID
  LEFT JOIN Seller s ON s.profileID = o.sellerProfileID";

        /// <summary>
        /// Fixed-width text with the largest unit first, so stored dates compare and sort correctly
        /// as strings and can be read by date() in the queries.
        /// </summary>
        internal static string Date(DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Runs one item query per order and fills orderItems in place; an order without an id
        /// looks up orderID 0.
        /// </summary>
        internal static List<Entity.Order> WithItems(List<Entity.Order> orders)
        {
            foreach (var order in orders)
                order.orderItems = Items(order.orderID ?? 0);
            return orders;
        }

        internal static List<OrderItem> Items(int orderID)
        {
            return Db.List<OrderItem>("SELECT * FROM OrderItem WHERE orderID = @p0 ORDER BY orderItemID", orderID);
        }

        static void UpdatePrice(int orderID)
        {
            // Recomputes the order total from its items; IFNULL makes an order with no items total
            // 0 instead of NULL.
            Db.Execute("UPDATE Orders SET price = (SELECT IFNULL(SUM(totalPrice), 0) FROM OrderItem WHERE orderID = @p0) WHERE orderID = @p0", orderID);
        }

        /// <summary>
        /// Maps the client's sort name, in any case, to a fixed SQL expression, so only these
        /// expressions reach ORDER BY. price is cast to REAL so it sorts by value: as text "10"
        /// sorts before "9", but cast it sorts after.
        /// </summary>
        static readonly Dictionary<string, string> SortColumns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "displayTitle", "s.displayTitle" }, { "orderDate", "o.orderDate" }, { "orderNumber", "o.orderNumber" }, { "price", "CAST(o.price AS REAL)" }
        };

        static Task<List<Entity.Order>> Search(OrderSearchModel search)
        {
            string sort;
            // A missing or unknown sort name falls back to the seller's display title.
            if (!SortColumns.TryGetValue((search.SortColumn ?? "").Trim(), out sort))
                sort = "s.displayTitle";
            // An empty filter gives "%%", which matches every row because each compared column is
            // wrapped in IFNULL.
            string text = "%" + (search.SearchedFilterText ?? "").Trim() + "%";
            // COUNT(*) OVER () is computed before LIMIT, so each returned row carries the total
            // number of matches. A 0 in @p0–@p3 or a null @p4 switches that filter off; orderID
            // DESC breaks ties so rows keep their place across pages.
            string sql = Select + ", COUNT(*) OVER () AS TotalRecords" + From +
                @" WHERE o.orderStatusID > 0 AND o.isDeleted = 0 AND (@p0 = 0 OR o.buyerProfileID = @p0) AND (@p1 = 0 OR o.sellerProfileID = @p1)
  AND (@p2 = 0 OR o.rating = @p2) AND (@p3 = 0 OR o.orderStatusID = @p3) AND (@p4 IS NULL OR date(o.orderDate) = date(@p4))
  AND (IFNULL(o.orderNumber, '') LIKE @p5 OR IFNULL(s.displayTitle, '') LIKE @p5 OR IFNULL(st.statusName, '') LIKE @p5
    OR IFNULL(b.firstName, '') || ' ' || IFNULL(b.lastName, '') LIKE @p5)
  ORDER BY " + sort + (search.SortDirection == SortingDirection.Descending ? " DESC" : " ASC") + ", o.orderID DESC LIMIT @p6 OFFSET @p7";
            // The offset is (PageNumber - 1) * PageSize, so page 3 with size 20 skips 40 rows. The
            // date filter compares calendar days, so only the date part of OrderDate matters.
            return Task.FromResult(Db.List<Entity.Order>(sql, search.buyerID, search.sellerID, search.ratingID, search.OrderStatusID,
                search.OrderDate.HasValue ? Date(search.OrderDate.Value) : null, text, search.PageSize, (search.PageNumber - 1) * search.PageSize));
        }

        /// <summary>
        /// Runs the same search as GetAllClientOrders; whose orders come back depends only on
        /// buyerID and sellerID in the model.
        /// </summary>
        public static Task<List<Entity.Order>> GetAllOrders(OrderSearchModel search)
        {
            return Search(search);
        }

        public static Task<List<Entity.Order>> GetAllClientOrders(OrderSearchModel search)
        {
            return Search(search);
        }

        internal static Entity.Order Detail(int orderID)
        {
            // Matches by id alone, with no status or isDeleted filter, so open and removed orders
            // load too.
            var order = Db.One<Entity.Order>(Select + From + " WHERE o.orderID = @p0", orderID);
            order.orderItems = Items(orderID);
            return order;
        }

        public static Task<Entity.Order> GetOrderDetail(int orderID)
        {
            return Task.FromResult(Detail(orderID));
        }

        public static Task<List<Entity.Order>> GetBuyerDashboardOrders(int buyerProfileID)
        {
            // The buyer's five newest placed orders; orderID DESC orders those with the same date.
            return Task.FromResult(Db.List<Entity.Order>(Select + From +
                " WHERE o.buyerProfileID = @p0 AND o.orderStatusID > 0 AND o.isDeleted = 0 ORDER BY o.orderDate DESC, o.orderID DESC LIMIT 5", buyerProfileID));
        }

        public static Task<List<Entity.Order>> GetBuyerIncompleteOrder(int sellerProfileID, int buyerProfileID, DateTime currentDate)
        {
            // The buyer's open carts with this seller, oldest first, each with its items loaded.
            return Task.FromResult(WithItems(Db.List<Entity.Order>(Select + From +
                " WHERE o.sellerProfileID = @p0 AND o.buyerProfileID = @p1 AND o.orderStatusID = 0 AND o.isDeleted = 0 ORDER BY o.orderID", sellerProfileID, buyerProfileID)));
        }

        public static Task<List<Entity.Order>> GetBuyerCheckOutOrders(int buyerProfileID, DateTime currentDate)
        {
            // All of the buyer's open carts across sellers, with items, for checkout.
            return Task.FromResult(WithItems(Db.List<Entity.Order>(Select + From +
                " WHERE o.buyerProfileID = @p0 AND o.orderStatusID = 0 AND o.isDeleted = 0 ORDER BY o.orderID", buyerProfileID)));
        }

        /// <summary>The meal's (@p0) or the deal's (@p1) own price, for an item posted without one.</summary>
        const string ItemPrice = "SELECT IFNULL((SELECT price FROM Meal WHERE mealID = @p0), (SELECT price FROM Deal WHERE dealID = @p1))";

        /// <summary>Adds the posted items to the buyer's open order with that seller (a new one when there is none); writes the orderID back.</summary>
        public static Task<string> AddEditOrder(Entity.Order order)
        {
            int buyerID = order.buyerProfileID ?? 0;
            int orderID = order.orderID ?? 0;
            // Without an id, the buyer's newest open order with the same seller is reused, so
            // repeated adds grow one cart; a buyer id of 0 skips the lookup and gets a new order.
            if (orderID == 0 && buyerID > 0)
                orderID = Db.Scalar<int>("SELECT orderID FROM Orders WHERE buyerProfileID = @p0 AND sellerProfileID = @p1 AND orderStatusID = 0 AND isDeleted = 0 ORDER BY orderID DESC LIMIT 1",
                    buyerID, order.sellerProfileID);
            // orderNumber is the highest orderID plus one, zero-padded to six digits (a highest id
            // of 41 gives "000042"). A buyer of 0 is stored as NULL, a countryID of 0 takes the
            // seller profile's country, and a PickUpDate left at DateTime.MinValue is stored as
            // NULL.
            if (orderID == 0)
                orderID = Db.Insert(@"INSERT INTO Orders (orderNumber, buyerProfileID, sellerProfileID, orderDate, price, PickUpDate, PickUpTime, comment, countryID)
  VALUES (printf('%06d', (SELECT IFNULL(MAX(orderID), 0) + 1 FROM Orders)), NULLIF(@p0, 0), @p1, @p2, @p3, @p4, @p5, @p6,
    IFNULL(NULLIF(@p7, 0), (SELECT countryID FROM Profile WHERE profileID = @p1)))",
                    buyerID, order.sellerProfileID, Date(order.orderDate), order.price ?? "0",
                    order.PickUpDate == DateTime.MinValue ? null : Date(order.PickUpDate), order.PickUpTime, order.comment, order.countryID);
            foreach (var item in order.orderItems ?? new List<OrderItem>())
            {
                // A quantity of 0 or less counts as 1; a price of 0 or less is read from the meal,
                // or from the deal when there is no meal price.
                int quantity = item.quantity > 0 ? item.quantity : 1;
                decimal price = item.price > 0 ? item.price : Db.Scalar<decimal>(ItemPrice, item.mealID ?? 0, item.dealID ?? 0);
                // Merges into an existing line for the same meal and deal, with missing ids
                // compared as 0. SET expressions read the row before the update, so a line of 2
                // plus 3 at 4.50 becomes quantity 5 and total 22.50; the posted price replaces the
                // old one for the whole line.
                int changed = Db.Execute(@"UPDATE OrderItem SET quantity = quantity + @p3, price = @p4, totalPrice = @p4 * (quantity + @p3)
  WHERE orderID = @p0 AND IFNULL(mealID, 0) = @p1 AND IFNULL(dealID, 0) = @p2", orderID, item.mealID ?? 0, item.dealID ?? 0, quantity, price);
                // No line matched, so a new line is inserted; a missing title falls back to the
                // meal's title, then the deal's.
                if (changed == 0)
                    Db.Execute(@"INSERT INTO OrderItem (orderID, mealID, dealID, title, quantity, price, totalPrice)
  VALUES (@p0, NULLIF(@p1, 0), NULLIF(@p2, 0), IFNULL(@p3, IFNULL((SELECT title FROM Meal WHERE mealID = @p1), (SELECT title FROM Deal WHERE dealID = @p2))), @p4, @p5, @p5 * @p4)",
                        orderID, item.mealID ?? 0, item.dealID ?? 0, item.title, quantity, price);
            }
            // The total is recomputed only when items were posted; otherwise a new order keeps the
            // price it was inserted with.
            if (order.orderItems != null && order.orderItems.Count > 0)
                UpdatePrice(orderID);
            // The id goes back into the caller's object; every call that completes returns "1".
            order.orderID = orderID;
            return Task.FromResult("1");
        }

        /// <summary>Sets an item's quantity and prices; a price left blank keeps the item's price, a total left blank is price × quantity.</summary>
        public static Task<string> changeItemQuantity(int orderItemID, string price, string totalPrice, int quantity)
        {
            // The order is looked up first so that its total can be recomputed after the change.
            int orderID = Db.Scalar<int>("SELECT orderID FROM OrderItem WHERE orderItemID = @p0", orderItemID);
            // Blank strings count as missing: price "", total "" and quantity 3 on an item priced
            // 4 give a total of 12, because both price expressions read the item's old price.
            int changed = Db.Execute(@"UPDATE OrderItem SET price = IFNULL(NULLIF(@p1, ''), price), totalPrice = IFNULL(NULLIF(@p2, ''), IFNULL(NULLIF(@p1, ''), price) * @p3),
  quantity = @p3 WHERE orderItemID = @p0", orderItemID, price, totalPrice, quantity);
            UpdatePrice(orderID);
            return Task.FromResult(changed > 0 ? "1" : "0");
        }

        /// <summary>Removes an item from the buyer's open order; an order left without items is deleted too.</summary>
        public static Task<string> DeleteOrderItem(int buyerProfileID, int orderItemID)
        {
            // Finds the item's order only when it belongs to this buyer and is still open; a buyer
            // id of 0 matches orders without a buyer.
            int orderID = Db.Scalar<int>(@"SELECT i.orderID FROM OrderItem i JOIN Orders o ON o.orderID = i.orderID
  WHERE i.orderItemID = @p0 AND IFNULL(o.buyerProfileID, 0) = @p1 AND o.orderStatusID = 0", orderItemID, buyerProfileID);
            // Requiring the looked-up orderID as well keeps items outside that buyer's open order
            // from being removed.
            int changed = Db.Execute("DELETE FROM OrderItem WHERE orderItemID = @p0 AND orderID = @p1", orderItemID, orderID);
            UpdatePrice(orderID);
            // Flags the order as deleted once its last item is gone.
            Db.Execute("UPDATE Orders SET isDeleted = 1 WHERE orderID = @p0 AND NOT EXISTS (SELECT 1 FROM OrderItem WHERE orderID = @p0)", orderID);
            return Task.FromResult(changed > 0 ? "1" : "0");
        }

        /// <summary>Removes a whole open (cart) order of the buyer.</summary>
        public static Task<string> DeleteMeal(int buyerProfileID, int orderID)
        {
            // Affects only an open, not-yet-deleted order of this buyer, so a second call returns
            // "0".
            int changed = Db.Execute("UPDATE Orders SET isDeleted = 1 WHERE orderID = @p0 AND IFNULL(buyerProfileID, 0) = @p1 AND orderStatusID = 0 AND isDeleted = 0", orderID, buyerProfileID);
            return Task.FromResult(changed > 0 ? "1" : "0");
        }

        /// <summary>Writes the delivery address, comment (an order's own ones first) and delivery price onto the listed orders.</summary>
        public static Task<string> AddOrderDeliveryAddress(List<OrderDeliveryAddress> orders, string address, string comment, string price)
        {
            int changed = 0;
            // Each order keeps its own address or comment when one is given and otherwise takes
            // the shared one; the delivery price is the same for all. A null or empty list returns
            // "0".
            foreach (var order in orders ?? new List<OrderDeliveryAddress>())
                changed += Db.Execute("UPDATE Orders SET deliveryAddress = @p1, comment = @p2, deliveryPrice = @p3 WHERE orderID = @p0",
                    order.orderID, string.IsNullOrEmpty(order.address) ? address : order.address, string.IsNullOrEmpty(order.comment) ? comment : order.comment, price);
            return Task.FromResult(changed > 0 ? "1" : "0");
        }

        public static Task<string> AddBuyerDeliveryAddress(UserAddress address)
        {
            // The new address id is written back into the caller's object.
            address.addressID = Db.Insert("INSERT INTO UserAddress (profileID, addressTypeID, address, cityID, countryID) VALUES (@p0, @p1, @p2, @p3, @p4)",
                address.profileID, address.addressTypeID, address.address, address.cityID, address.countryID);
            return Task.FromResult("1");
        }

        public static Task<List<UserAddress>> GetBuyerAddress(int buyerProfileID)
        {
            // Newest addresses first, without removed ones.
            return Task.FromResult(Db.List<UserAddress>("SELECT * FROM UserAddress WHERE profileID = @p0 AND isDeleted = 0 ORDER BY addressID DESC", buyerProfileID));
        }

        /// <summary>Sets the order's status and appends it to the status history (dated with the client's date).</summary>
        public static Task<string> UpdateOrderStatus(int orderID, int statusID, DateTime date)
        {
            // A history row is added only when an order row was updated, so an unknown id leaves
            // no history.
            int changed = Db.Execute("UPDATE Orders SET orderStatusID = @p1 WHERE orderID = @p0", orderID, statusID);
            if (changed > 0)
                Db.Execute("INSERT INTO OrderStatusHistory (orderID, orderStatusTypeID, statusDate) VALUES (@p0, @p1, @p2)", orderID, statusID, Date(date));
            return Task.FromResult(changed > 0 ? "1" : "0");
        }

        public static Task<string> AddOrderRating(int orderID, int buyerProfileID, int rating)
        {
            // Only the order's buyer can rate it; ratings above 0 feed the seller's average in
            // UserFavourites.
            int changed = Db.Execute("UPDATE Orders SET rating = @p2 WHERE orderID = @p0 AND buyerProfileID = @p1", orderID, buyerProfileID, rating);
            return Task.FromResult(changed > 0 ? "1" : "0");
        }
    }
}
