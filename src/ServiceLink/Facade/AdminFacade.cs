using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink.Facade
{
    public class AdminFacade
    {
        /// <summary>The active offer with this coupon code; OfferID 0 when there is none.</summary>
        public Offer CheckCouponExist(string couponCode, string conn)
        {
            return Db.One<Offer>("SELECT OfferID, coupon FROM Offer WHERE coupon = @p0 AND isActive = 1", couponCode);
        }
    }
}
