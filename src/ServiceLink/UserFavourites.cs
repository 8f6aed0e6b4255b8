/*
 * Keeps each buyer's favourite sellers as rows flagged by isDeleted, and lists them either in full
 * with profile details and average rating or as a searched, sorted page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    /// <summary>A buyer's favourite sellers; buyerID and sellerID are profileIDs.</summary>
    public static class UserFavourites
    {
        public static Task<string> AddFavourites(int sellerProfileID, int buyerProfileID)
        {
            // Revives a removed favourite first; the insert then adds a row only when none exists
            // for the pair, so a pair never gets two rows. Adding one that is already active
            // changes nothing and returns "0".
            int changed = Db.Execute("UPDATE UserFavourites SET isDeleted = 0 WHERE buyerID = @p0 AND sellerID = @p1 AND isDeleted = 1", buyerProfileID, sellerProfileID);
            changed += Db.Execute("INSERT INTO UserFavourites (buyerID, sellerID) SELECT @p0, @p1 WHERE NOT EXISTS (SELECT 1 FROM UserFavourites WHERE buyerID = @p0 AND sellerID = @p1)",
                buyerProfileID, sellerProfileID);
            return Task.FromResult(changed > 0 ? "1" : "0");
        }

        public static Task<List<Entity.Seller>> GetBuyerFavourites(int buyerProfileID)
        {
            // avgRating counts only rated orders (rating > 0); a seller with none gets NULL.
            return Task.FromResult(Db.List<Entity.Seller>(@"SELECT s.*, p.username, p.firstName, p.lastName, p.email, p.phoneNumber, p.profilePhoto, p.isSeller,
  (SELECT AVG(rating) FROM Orders WHERE sellerProfileID = s.profileID AND rating > 0) AS avgRating
FROM UserFavourites f JOIN Seller s ON s.profileID = f.sellerID JOIN Profile p ON p.profileID = s.profileID
WHERE f.buyerID = @p0 AND f.isDeleted = 0 AND s.isDeleted = 0 ORDER BY f.dateCreated DESC, f.userFavouriteID DESC", buyerProfileID));
        }

        /// <summary>
        /// Whitelist of sort expressions; "title" and "displayTitle" both sort by the seller's
        /// display title.
        /// </summary>
        static readonly Dictionary<string, string> SortColumns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "userFavouriteID", "f.userFavouriteID" }, { "title", "s.displayTitle" }, { "displayTitle", "s.displayTitle" }, { "dateCreated", "f.dateCreated" }
        };

        public static Task<List<Entity.UserFavourites>> GetBuyerAllFavourites(FavouriteSearchModel search)
        {
            string sort;
            if (!SortColumns.TryGetValue((search.SortColumn ?? "").Trim(), out sort))
                sort = "f.userFavouriteID";
            // A missing or unknown sort uses the favourite id. Paging works as in the order
            // search: page 2 with size 10 skips 10 rows, and each row carries the total match
            // count.
            return Task.FromResult(Db.List<Entity.UserFavourites>(@"SELECT f.userFavouriteID, f.buyerID, f.sellerID, f.dateCreated, s.displayTitle, COUNT(*) OVER () AS TotalRecords
FROM UserFavourites f JOIN Seller s ON s.profileID = f.sellerID
WHERE f.buyerID = @p0 AND f.isDeleted = 0 AND s.isDeleted = 0 AND IFNULL(s.displayTitle, '') LIKE @p1
ORDER BY " + sort + (search.SortDirection == SortingDirection.Descending ? " DESC" : " ASC") + ", f.userFavouriteID DESC LIMIT @p2 OFFSET @p3",
                search.buyerID, "%" + (search.SearchedFilterText ?? "").Trim() + "%", search.PageSize, (search.PageNumber - 1) * search.PageSize));
        }
    }
}
