using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    public static class UserFavourites
    {
        public static Task<string> AddFavourites(int sellerProfileID, int buyerProfileID)
        {
            throw new NotImplementedException();
        }

        public static Task<List<Entity.Seller>> GetBuyerFavourites(int buyerProfileID)
        {
            throw new NotImplementedException();
        }

        public static Task<List<Entity.UserFavourites>> GetBuyerAllFavourites(FavouriteSearchModel search)
        {
            throw new NotImplementedException();
        }
    }
}
