using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink.Facade
{
    public class AdminFacade
    {
        public Offer CheckCouponExist(string couponCode, string conn)
        {
            throw new NotImplementedException();
        }
    }
}
