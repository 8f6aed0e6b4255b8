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
            throw new NotImplementedException();
        }

        public List<OrderItem> GetOrderItemsByOrderID(int orderID, string conn)
        {
            throw new NotImplementedException();
        }

        public int UpdateDeliveryAddressInOrder(int orderID, string address, string conn)
        {
            throw new NotImplementedException();
        }

        public int UpdateBuyerIDInOrder(int orderID, int buyerProfileID, string conn)
        {
            throw new NotImplementedException();
        }

        public int UpdateOrderStatusByOrderID(int orderID, int statusID, int modifiedBy, string conn)
        {
            throw new NotImplementedException();
        }

        public int InsertOrderStatus(int orderID, int orderStatusTypeID, int profileID, string conn)
        {
            throw new NotImplementedException();
        }

        public int UpdatExistingOrderStatus(int orderID, int orderStatusTypeID, string conn)
        {
            throw new NotImplementedException();
        }

        public List<Entity.Order> BuyerOrders(int buyerProfileID, string conn)
        {
            throw new NotImplementedException();
        }

        public List<Entity.Order> SellerOrders(int sellerProfileID, int countryID, string conn, int pageIndex, int pageSize, int dateFilter)
        {
            throw new NotImplementedException();
        }

        public int SellerOrdersCount(int sellerProfileID, int countryID, string conn, int dateFilter)
        {
            throw new NotImplementedException();
        }
    }
}
