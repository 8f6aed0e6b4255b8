/*
 * Lists, counts and edits meal packages and their weekly meal plans in PackageDetail. The public
 * search pairs PackageList with PackageListCount, which use the same PublicFilter and arguments. A
 * seller's own pages pair Packages with PackagesCount. Inserts copy the new id back onto the
 * passed object, and updates return the number of changed rows.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink.Facade
{
    public class PackageFacade
    {
        /// <summary>
        /// The Seller join is a LEFT JOIN, so a package whose seller has no Seller row is still
        /// returned, with a NULL displayTitle.
        /// </summary>
        const string Columns = @"SELECT k.PackageID, k.SellerID, k.title, k.description, k.PackageType, k.price, k.image, k.isActive, s.displayTitle
            FROM Package k LEFT JOIN Seller s ON s.profileID = k.SellerID ";

        /// <summary>WHERE of the public package search: @p0 term, @p1 lowest price, @p2 highest price, @p3 package type.</summary>
        const string PublicFilter = @"WHERE k.isActive = 1 AND k.PackageType = @p3
            AND k.SellerID IN " + ServiceLink.Seller.ActiveProfileIDs + @"
            AND (@p0 = '' OR k.title LIKE '%' || @p0 || '%' OR k.description LIKE '%' || @p0 || '%')
            AND (@p1 IS NULL OR k.price >= @p1) AND (@p2 IS NULL OR k.price <= @p2) ";

        public List<Package> PackageList(string term, string startPrice, string endPrice, int packageType, int pageIndex, int pageSize, string conn, int profileID)
        {
            // @p0 to @p3 feed PublicFilter, @p4 is the page size and @p5 the offset. Page 2 with
            // size 12 skips 12 rows, and a page below 1 counts as page 1. A null term becomes ''
            // so the text filter is off.
            return Db.List<Package>(Columns + PublicFilter + "ORDER BY k.PackageID DESC LIMIT @p4 OFFSET @p5",
                term ?? "", MealFacade.Number(startPrice), MealFacade.Number(endPrice), packageType, pageSize, (Math.Max(pageIndex, 1) - 1) * pageSize);
        }

        public int PackageListCount(string term, string startPrice, string endPrice, int packageType, string conn)
        {
            // Uses the same filter and arguments without paging. PublicFilter uses only k columns,
            // so the Seller join is not needed here.
            return Db.Scalar<int>("SELECT COUNT(*) FROM Package k " + PublicFilter, term ?? "", MealFacade.Number(startPrice), MealFacade.Number(endPrice), packageType);
        }

        public List<Package> Packages(int sellerProfileID, string conn, int pageIndex, int pageSize)
        {
            // The seller's own list includes inactive packages.
            return Db.List<Package>(Columns + "WHERE k.SellerID = @p0 ORDER BY k.PackageID DESC LIMIT @p1 OFFSET @p2",
                sellerProfileID, pageSize, (Math.Max(pageIndex, 1) - 1) * pageSize);
        }

        public int PackagesCount(int sellerProfileID, string conn)
        {
            // Counts without an isActive filter, so it matches Packages.
            return Db.Scalar<int>("SELECT COUNT(*) FROM Package WHERE SellerID = @p0", sellerProfileID);
        }

        /// <summary>One package; an empty package when there is none.</summary>
        public Package GetPackageByID(int packageID, string conn)
        {
            return Db.One<Package>(Columns + "WHERE k.PackageID = @p0", packageID);
        }

        public List<PackageDetail> ListPackageDetailByPackageID(int packageID, string conn)
        {
            // Ordered by week, then by PackageDetailID within each week.
            return Db.List<PackageDetail>("SELECT * FROM PackageDetail WHERE PackageID = @p0 ORDER BY Week, PackageDetailID", packageID);
        }

        public List<PackageDetail> ListPackageDetailByPackageID(int packageID, int week, string conn)
        {
            // Returns the plan for a single week of the package.
            return Db.List<PackageDetail>("SELECT * FROM PackageDetail WHERE PackageID = @p0 AND Week = @p1 ORDER BY PackageDetailID", packageID, week);
        }

        /// <summary>A new package (type 1 weekly unless given); its id is written back onto the package.</summary>
        public int? InsertPackage(Package package, string conn)
        {
            package.PackageID = Db.Insert(@"INSERT INTO Package (SellerID, title, description, PackageType, price, image, isActive)
                VALUES (@p0, @p1, @p2, IFNULL(NULLIF(@p3, 0), 1), @p4, @p5, @p6)",
                package.SellerID, package.title, package.description, package.PackageType, (double)package.price, package.image, package.isActive ? 1 : 0);
            // This is the id returned by Db.Insert. A package type of 0 or NULL was stored as 1.
            return package.PackageID;
        }

        /// <summary>Updates the package; an empty type or picture keeps the stored one.</summary>
        public int UpdatePackage(Package package, string conn)
        {
            // Title, description, price and isActive are always overwritten. A type of 0 or NULL
            // keeps the stored type, and an empty or null image keeps the stored picture.
            return Db.Execute(@"UPDATE Package SET title = @p1, description = @p2, PackageType = IFNULL(NULLIF(@p3, 0), PackageType),
                price = @p4, image = IFNULL(NULLIF(@p5, ''), image), isActive = @p6 WHERE PackageID = @p0",
                package.PackageID, package.title, package.description, package.PackageType, (double)package.price, package.image, package.isActive ? 1 : 0);
        }

        public int InsertPackageDetail(PackageDetail detail, string conn)
        {
            // Each row holds one week's five meal-time values for the package.
            detail.PackageDetailID = Db.Insert(@"INSERT INTO PackageDetail (PackageID, Week, MealTime1, MealTime2, MealTime3, MealTime4, MealTime5)
                VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                detail.PackageID, detail.Week, detail.MealTime1, detail.MealTime2, detail.MealTime3, detail.MealTime4, detail.MealTime5);
            return detail.PackageDetailID;
        }

        public int UpdatePackageDetail(PackageDetail detail, string conn)
        {
            // Because PackageID is checked too, a detail id that belongs to another package
            // changes nothing and returns 0.
            return Db.Execute(@"UPDATE PackageDetail SET Week = @p1, MealTime1 = @p2, MealTime2 = @p3, MealTime3 = @p4, MealTime4 = @p5, MealTime5 = @p6
                WHERE PackageDetailID = @p0 AND PackageID = @p7",
                detail.PackageDetailID, detail.Week, detail.MealTime1, detail.MealTime2, detail.MealTime3, detail.MealTime4, detail.MealTime5, detail.PackageID);
        }

        public int UpdatePackageSubscriptionProfileID(int subscriptionID, int profileID, string conn)
        {
            // Moves the subscription to another profile. It returns 0 when the subscription id
            // does not exist.
            return Db.Execute("UPDATE PackageSubscription SET profileID = @p1 WHERE subscriptionID = @p0", subscriptionID, profileID);
        }
    }
}
