using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    public static class Order
    {
        public static Task<List<Entity.Order>> GetAllOrders(OrderSearchModel search)
        {
            throw new NotImplementedException();
        }

        public static Task<List<Entity.Order>> GetAllClientOrders(OrderSearchModel search)
        {
            throw new NotImplementedException();
        }

        public static Task<Entity.Order> GetOrderDetail(int orderID)
        {
            throw new NotImplementedException();
        }

        public static Task<List<Entity.Order>> GetBuyerDashboardOrders(int buyerProfileID)
        {
            throw new NotImplementedException();
        }

        public static Task<List<Entity.Order>> GetBuyerIncompleteOrder(int sellerProfileID, int buyerProfileID, DateTime currentDate)
        {
            throw new NotImplementedException();
        }

        public static Task<List<Entity.Order>> GetBuyerCheckOutOrders(int buyerProfileID, DateTime currentDate)
        {
            throw new NotImplementedException();
        }

        public static Task<string> AddEditOrder(Entity.Order order)
        {
            throw new NotImplementedException();
        }

        public static Task<string> changeItemQuantity(int orderItemID, string price, string totalPrice, int quantity)
        {
            throw new NotImplementedException();
        }

        public static Task<string> DeleteOrderItem(int buyerProfileID, int orderItemID)
        {
            throw new NotImplementedException();
        }

        public static Task<string> DeleteMeal(int buyerProfileID, int orderID)
        {
            throw new NotImplementedException();
        }

        public static Task<string> AddOrderDeliveryAddress(List<OrderDeliveryAddress> orders, string address, string comment, string price)
        {
            throw new NotImplementedException();
        }

        public static Task<string> AddBuyerDeliveryAddress(UserAddress address)
        {
            throw new NotImplementedException();
        }

        public static Task<List<UserAddress>> GetBuyerAddress(int buyerProfileID)
        {
            throw new NotImplementedException();
        }

        public static Task<string> UpdateOrderStatus(int orderID, int statusID, DateTime date)
        {
            throw new NotImplementedException();
        }

        public static Task<string> AddOrderRating(int orderID, int buyerProfileID, int rating)
        {
            throw new NotImplementedException();
        }
    }
}
