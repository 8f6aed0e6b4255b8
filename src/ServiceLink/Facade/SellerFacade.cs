using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink.Facade
{
    public class SellerFacade
    {
        /// <summary>The seller row of a profile with its profile (no password), or an empty Seller (sellerID 0).</summary>
        public Entity.Seller GetSellerByID(int profileID, string conn)
        {
            // The profile is loaded separately, by profileID, even when there is no seller row.
            var seller = Db.One<Entity.Seller>("SELECT " + ServiceLink.Seller.Columns + ServiceLink.Seller.From + "WHERE s.profileID = @p0", profileID);
            seller.profile = Db.One<Client>("SELECT profileID, username, firstName, lastName, email, phoneNumber, profilePhoto, description, DOB, " +
                "titleID, genderID, maritalStatusID, countryID, cityID, isSeller, isActive FROM Profile WHERE profileID = @p0", profileID);
            return seller;
        }

        /// <summary>New seller row (status 2 submitted when none is given, a new folder when none is given); writes sellerID back.</summary>
        public int InsertSeller(Entity.Seller seller, string conn)
        {
            // A status of 0 means none was given.
            if (seller.registrationStatusID == 0)
                seller.registrationStatusID = 2;
            if (string.IsNullOrEmpty(seller.FolderID))
                seller.FolderID = Guid.NewGuid().ToString();
            // offerDelivery is stored as true whenever a deliveryRange is given, whatever the flag
            // says.
            seller.sellerID = Db.Insert("INSERT INTO Seller (profileID, displayTitle, description, FolderID, logo, banner, registrationStatusID, deliveryRange, offerDelivery, " +
                "deliveryTime, FoodCategory, isActive, modifiedBy) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12)",
                seller.profileID, seller.displayTitle, seller.description, seller.FolderID, seller.logo, seller.banner, seller.registrationStatusID, seller.deliveryRange,
                seller.offerDelivery || !string.IsNullOrEmpty(seller.deliveryRange), seller.deliveryTime, seller.FoodCategory, seller.isActive, seller.modifiedBy);
            return seller.sellerID;
        }

        /// <summary>Updates the seller row of seller.profileID from a form: fields the form left empty keep their value.</summary>
        public int UpdateSeller(Entity.Seller seller, string conn)
        {
            // Empty or null texts and zero ids keep the stored value. deliveryRange and
            // FoodCategory are kept only on null, so '' clears them. isActive is always
            // overwritten. offerDelivery ends up true if the flag is set or the resulting range is
            // non-empty: with a null range and a stored "5", it stays true.
            return Db.Execute("UPDATE Seller SET displayTitle = COALESCE(NULLIF(@p1, ''), displayTitle), description = COALESCE(NULLIF(@p2, ''), description), logo = COALESCE(NULLIF(@p3, ''), logo), " +
                "banner = COALESCE(NULLIF(@p4, ''), banner), registrationStatusID = COALESCE(NULLIF(@p5, 0), registrationStatusID), deliveryRange = COALESCE(@p6, deliveryRange), " +
                "offerDelivery = @p7 OR COALESCE(@p6, deliveryRange, '') <> '', deliveryTime = COALESCE(NULLIF(@p8, 0), deliveryTime), " +
                "FoodCategory = COALESCE(@p9, FoodCategory), isActive = @p10, modifiedBy = COALESCE(NULLIF(@p11, 0), modifiedBy) WHERE profileID = @p0",
                seller.profileID, seller.displayTitle, seller.description, seller.logo, seller.banner, seller.registrationStatusID, seller.deliveryRange,
                seller.offerDelivery, seller.deliveryTime, seller.FoodCategory, seller.isActive, seller.modifiedBy);
        }

        /// <summary>The ten sellers of the country with the most orders, then the best rating, matching term.</summary>
        public List<Entity.Seller> GetPopularSeller(int countryID, string term, string conn)
        {
            // These are the same argument slots as GetAllSellers, with category 0 and an empty
            // delivery time.
            return Db.List<Entity.Seller>("SELECT " + ServiceLink.Seller.Columns + ServiceLink.Seller.From + "WHERE " + ServiceLink.Seller.PublicFilter + ServiceLink.Seller.PopularOrder,
                countryID, 0, term ?? "", "", "", "");
        }

        /// <summary>Public chef search; pageIndex is 1-based; deliveryTime '' = any, else sellers with a meal delivered within that time.</summary>
        public List<Entity.Seller> GetAllSellers(int countryID, string term, int pageIndex, int pageSize, string deliveryTime, int categoryID, string conn)
        {
            // pageIndex 0 is read as 1, and pageIndex 3 with pageSize 12 gives OFFSET 24. sellerID
            // breaks ties so that pages do not overlap.
            return Db.List<Entity.Seller>("SELECT " + ServiceLink.Seller.Columns + ServiceLink.Seller.From + "WHERE " + ServiceLink.Seller.PublicFilter +
                "ORDER BY s.displayTitle, s.sellerID LIMIT @p6 OFFSET @p7",
                countryID, categoryID, term ?? "", "", "", deliveryTime ?? "", pageSize, Math.Max(pageIndex - 1, 0) * pageSize);
        }

        public int GetAllSellersCount(int countryID, string term, string deliveryTime, int categoryID, string conn)
        {
            // Same arguments as GetAllSellers without paging, so the count matches the pages.
            return Db.Scalar<int>("SELECT COUNT(*) " + ServiceLink.Seller.From + "WHERE " + ServiceLink.Seller.PublicFilter,
                countryID, categoryID, term ?? "", "", "", deliveryTime ?? "");
        }
    }
}
