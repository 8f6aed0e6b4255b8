using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink.Facade
{
    public class SellerFacade
    {
        public Entity.Seller GetSellerByID(int profileID, string conn)
        {
            throw new NotImplementedException();
        }

        public int InsertSeller(Entity.Seller seller, string conn)
        {
            throw new NotImplementedException();
        }

        public int UpdateSeller(Entity.Seller seller, string conn)
        {
            throw new NotImplementedException();
        }

        public List<Entity.Seller> GetPopularSeller(int countryID, string term, string conn)
        {
            throw new NotImplementedException();
        }

        public List<Entity.Seller> GetAllSellers(int countryID, string term, int pageIndex, int pageSize, string deliveryTime, int categoryID, string conn)
        {
            throw new NotImplementedException();
        }

        public int GetAllSellersCount(int countryID, string term, string deliveryTime, int categoryID, string conn)
        {
            throw new NotImplementedException();
        }
    }
}
