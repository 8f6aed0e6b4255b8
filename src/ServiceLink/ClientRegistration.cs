using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    public static class ClientRegistration
    {
        public static Task<bool> CheckEmailIfExists(string email)
        {
            throw new NotImplementedException();
        }

        public static Task<string> SaveBuyerInfo(Client client)
        {
            throw new NotImplementedException();
        }

        public static Task<string> AddEditSellerInfo(Entity.Seller seller)
        {
            throw new NotImplementedException();
        }

        public static Task<string> AddEditSellerWorkInfo(Entity.Seller seller)
        {
            throw new NotImplementedException();
        }

        public static Task<string> AddEditSellerAccInfo(Entity.Seller seller)
        {
            throw new NotImplementedException();
        }
    }
}
