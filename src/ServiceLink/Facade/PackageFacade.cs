using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink.Facade
{
    public class PackageFacade
    {
        public List<Package> PackageList(string term, string startPrice, string endPrice, int packageType, int pageIndex, int pageSize, string conn, int profileID)
        {
            throw new NotImplementedException();
        }

        public int PackageListCount(string term, string startPrice, string endPrice, int packageType, string conn)
        {
            throw new NotImplementedException();
        }

        public List<Package> Packages(int sellerProfileID, string conn, int pageIndex, int pageSize)
        {
            throw new NotImplementedException();
        }

        public int PackagesCount(int sellerProfileID, string conn)
        {
            throw new NotImplementedException();
        }

        public Package GetPackageByID(int packageID, string conn)
        {
            throw new NotImplementedException();
        }

        public List<PackageDetail> ListPackageDetailByPackageID(int packageID, string conn)
        {
            throw new NotImplementedException();
        }

        public List<PackageDetail> ListPackageDetailByPackageID(int packageID, int week, string conn)
        {
            throw new NotImplementedException();
        }

        public int? InsertPackage(Package package, string conn)
        {
            throw new NotImplementedException();
        }

        public int UpdatePackage(Package package, string conn)
        {
            throw new NotImplementedException();
        }

        public int InsertPackageDetail(PackageDetail detail, string conn)
        {
            throw new NotImplementedException();
        }

        public int UpdatePackageDetail(PackageDetail detail, string conn)
        {
            throw new NotImplementedException();
        }

        public int UpdatePackageSubscriptionProfileID(int subscriptionID, int profileID, string conn)
        {
            throw new NotImplementedException();
        }
    }
}
