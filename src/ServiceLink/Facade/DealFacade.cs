using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink.Facade
{
    public class DealFacade
    {
        public double GetDealMaxPrice(string conn)
        {
            throw new NotImplementedException();
        }

        public List<Entity.Deal> GetAllDeals(int countryID, string term, int pageIndex, int pageSize, string deliveryTime, string startPrice, string endPrice, int categoryID, string conn)
        {
            throw new NotImplementedException();
        }

        public int GetAllDealsCount(int countryID, string term, string deliveryTime, string startPrice, string endPrice, int categoryID, string conn)
        {
            throw new NotImplementedException();
        }

        public Entity.Deal GetTopDeal(string conn)
        {
            throw new NotImplementedException();
        }

        public Entity.Deal GetDealByID(int dealID, string conn)
        {
            throw new NotImplementedException();
        }

        public List<DealItem> ListDealItemsByDealID(int dealID, string conn)
        {
            throw new NotImplementedException();
        }

        public int InsertDeal(Entity.Deal deal, string conn)
        {
            throw new NotImplementedException();
        }

        public int UpdateDeal(Entity.Deal deal, string conn)
        {
            throw new NotImplementedException();
        }

        public int InsertDealItem(DealItem item, string conn)
        {
            throw new NotImplementedException();
        }

        public int ChangeAllDealoftheDay(int dealID, string conn)
        {
            throw new NotImplementedException();
        }

        public int InsertGallery(Gallery gallery, string conn)
        {
            throw new NotImplementedException();
        }

        public List<Gallery> ListGalleryByDealID(int dealID, string conn)
        {
            throw new NotImplementedException();
        }

        public bool DeleteDeal(int dealID, string conn)
        {
            throw new NotImplementedException();
        }
    }
}
