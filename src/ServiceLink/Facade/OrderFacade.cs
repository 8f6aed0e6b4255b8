/*
 * Reads and changes orders for the facade layer. Single orders and their items come from
 * ServiceLink.Order, and each direct update touches one Orders column. The seller views share one
 * filter for the page and its count. A status change through UpdateOrderStatusByOrderID also
 * writes an OrderStatusHistory row, while UpdatExistingOrderStatus changes only the Orders row.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink.Facade
{
    public class OrderFacade
    {
        public Entity.Order GetOrderByID(int orderID, string conn)
        {
            return ServiceLink.Order.Detail(orderID);
        }

        public List<OrderItem> GetOrderItemsByOrderID(int orderID, string conn)
        {
            return ServiceLink.Order.Items(orderID);
        }

        public int UpdateDeliveryAddressInOrder(int orderID, string address, string conn)
        {
            return Db.Execute("UPDATE Orders SET deliveryAddress = @p1 WHERE orderID = @p0", orderID, address);
        }

        public int UpdateBuyerIDInOrder(int orderID, int buyerProfileID, string conn)
        {
            return Db.Execute("UPDATE Orders SET buyerProfileID = @p1 WHERE orderID = @p0", orderID, buyerProfileID);
        }

        /// <summary>Sets the order's status and appends it to the status history (as ServiceLink.Order.UpdateOrderStatus does).</summary>
        public int UpdateOrderStatusByOrderID(int orderID, int statusID, int modifiedBy, string conn)
        {
            int changed = Db.Execute("UPDATE Orders SET orderStatusID = @p1, modifiedBy = @p2 WHERE orderID = @p0", orderID, statusID, modifiedBy);
            // History is written only when the Orders row was updated, so an unknown order gets
            // neither change. The history row records modifiedBy as its profileID.
            if (changed > 0)
                InsertOrderStatus(orderID, statusID, modifiedBy, conn);
            return changed;
        }

        /// <summary>Appends a status row to an existing order (none, and 0, for an unknown order).</summary>
        public int InsertOrderStatus(int orderID, int orderStatusTypeID, int profileID, string conn)
        {
            // INSERT ... SELECT with WHERE EXISTS inserts nothing for a missing order, so no
            // history row can point at an order that does not exist.
            return Db.Insert("INSERT INTO OrderStatusHistory (orderID, orderStatusTypeID, profileID, statusDate) SELECT @p0, @p1, @p2, @p3 WHERE EXISTS (SELECT 1 FROM Orders WHERE orderID = @p0)",
                orderID, orderStatusTypeID, profileID, ServiceLink.Order.Date(DateTime.Now));
        }

        public int UpdatExistingOrderStatus(int orderID, int orderStatusTypeID, string conn)
        {
            return Db.Execute("UPDATE Orders SET orderStatusID = @p1 WHERE orderID = @p0", orderID, orderStatusTypeID);
        }

        public List<Entity.Order> BuyerOrders(int buyerProfileID, string conn)
        {
            // orderStatusID > 0 keeps only placed, undeleted orders, newest first, with orderID
            // breaking ties on the same date.
            return ServiceLink.Order.WithItems(Db.List<Entity.Order>(ServiceLink.Order.Select + ServiceLink.Order.From +
                " WHERE o.buyerProfileID = @p0 AND o.orderStatusID > 0 AND o.isDeleted = 0 ORDER BY o.orderDate DESC, o.orderID DESC", buyerProfileID));
        }

        /// <summary>Placed orders received by the seller; countryID 0 = any; dateFilter 1 all, 2 today, 3 last 7 days, 4 last 30 days.</summary>
        const string SellerWhere = @" WHERE o.sellerProfileID = @p0 AND o.orderStatusID > 0 AND o.isDeleted = 0 AND (@p1 = 0 OR o.countryID = @p1)
  AND date(o.orderDate) >= CASE @p2 WHEN 2 THEN date('now', 'localtime') WHEN 3 THEN date('now', 'localtime', '-6 days')
    WHEN 4 THEN date('now', 'localtime', '-29 days') ELSE '0000-00-00' END";

        public List<Entity.Order> SellerOrders(int sellerProfileID, int countryID, string conn, int pageIndex, int pageSize, int dateFilter)
        {
            // SellerWhere binds @p0 seller, @p1 country and @p2 dateFilter. For dateFilter 3 the
            // order's day must be on or after today minus 6 days, which covers today and the six
            // days before, seven in all. Filter 4 reaches back 29 days, thirty days in all. Any
            // other value falls to '0000-00-00', which every date passes. pageIndex is 1-based:
            // OFFSET is (pageIndex - 1) * pageSize.
            return ServiceLink.Order.WithItems(Db.List<Entity.Order>(ServiceLink.Order.Select + ServiceLink.Order.From + SellerWhere +
                " ORDER BY o.orderDate DESC, o.orderID DESC LIMIT @p3 OFFSET @p4", sellerProfileID, countryID, dateFilter, pageSize, (pageIndex - 1) * pageSize));
        }

        public int SellerOrdersCount(int sellerProfileID, int countryID, string conn, int dateFilter)
        {
            // Uses the same SellerWhere and the same first three parameters as SellerOrders, so
            // the count matches the rows the pages walk through.
            return Db.Scalar<int>("SELECT COUNT(*)" + ServiceLink.Order.From + SellerWhere, sellerProfileID, countryID, dateFilter);
        }
    }
}
