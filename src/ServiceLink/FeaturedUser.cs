using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    public static class FeaturedUser
    {
        public static Task<List<FeatureRequest>> GetAllFeatureRequest(SellerSearchModel search)
        {
            throw new NotImplementedException();
        }

        public static Task<string> MarkFeatureStatus(int statusID, int requestID, int adminID)
        {
            throw new NotImplementedException();
        }

        public static Task<List<FeatureRequest>> GetSellerFeature(SellerSearchModel search, int profileID)
        {
            throw new NotImplementedException();
        }

        public static Task<string> ChangeFeatureReqStatus(int statusID, int requestID, bool payed)
        {
            throw new NotImplementedException();
        }

        public static Task<string> AddFeatureRequest(int profileID, DateTime startDate, DateTime endDate, string note, string amount)
        {
            throw new NotImplementedException();
        }
    }
}
