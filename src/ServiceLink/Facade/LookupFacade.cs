using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink.Facade
{
    public class LookupFacade
    {
        public List<Entity.Category> ListCategories(string conn)
        {
            throw new NotImplementedException();
        }

        public List<Statuses> OrderStatuses(string conn)
        {
            throw new NotImplementedException();
        }

        public Statuses GetOrderStatusByID(int orderStatusID, string conn)
        {
            throw new NotImplementedException();
        }
    }
}
