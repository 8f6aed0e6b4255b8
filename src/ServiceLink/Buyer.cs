using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    public static class Buyer
    {
        public static Task<List<Profile>> GetAllBuyers(BuyerSearchModel search)
        {
            throw new NotImplementedException();
        }

        public static Task<Profile> GetUserByID(int profileID)
        {
            throw new NotImplementedException();
        }

        public static Task<Client> GetUserObjectByID(int profileID)
        {
            throw new NotImplementedException();
        }

        public static Task<string> DeleteBuyer(int profileID, int adminID)
        {
            throw new NotImplementedException();
        }

        public static Task<string> MarkBuyerActive(int profileID, bool isActive, int adminID)
        {
            throw new NotImplementedException();
        }

        public static Task<List<Entity.UserFavourites>> GetBuyerFavourite(int profileID)
        {
            throw new NotImplementedException();
        }

        public static Task<string> AddEditBuyer(User user, string adminName)
        {
            throw new NotImplementedException();
        }
    }
}
