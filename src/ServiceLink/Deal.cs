using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    public static class Deal
    {
        public static Task<List<Entity.Deal>> GetAllDeals(DealSearchModel search)
        {
            throw new NotImplementedException();
        }

        public static Task<List<Entity.Deal>> GetAllSellerDeals(MealSearchModel search)
        {
            throw new NotImplementedException();
        }

        public static Task<Entity.Deal> GetDealByID(int dealID)
        {
            throw new NotImplementedException();
        }

        public static Task<List<DealItem>> GetDealItemByID(int dealID)
        {
            throw new NotImplementedException();
        }

        public static Task<List<Entity.Meal>> GetSellerMeal(int sellerProfileID)
        {
            throw new NotImplementedException();
        }

        public static Task<string> AddEditDeal(Entity.Deal deal, string actorName)
        {
            throw new NotImplementedException();
        }

        public static Task<string> DeleteDeal(Entity.Deal deal)
        {
            throw new NotImplementedException();
        }

        public static Task<string> MarkDealActive(Entity.Deal deal)
        {
            throw new NotImplementedException();
        }
    }
}
