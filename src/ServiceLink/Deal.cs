/*
 * Deals are listed for the admin and seller grids, fetched through DealFacade, and saved together
 * with their meals, picture and deal-of-the-day flag. AddEditDeal needs a strict order: it reads
 * the meal ids, saves the deal (which gives a new deal its id), inserts the items again, adds the
 * picture, and sets the deal of the day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    public static class Deal
    {
        /// <summary>Columns and FROM of a deal row with its seller's display title and its first picture (alias d).</summary>
        internal const string Columns = @" d.dealID, d.profileID, d.title, d.description, d.price, d.category, d.deliveryTime,
            d.isDealOftheDay, d.isActive, d.modifiedBy, s.displayTitle,
            (SELECT g.filename FROM Gallery g WHERE g.dealID = d.dealID AND g.isDeleted = 0 ORDER BY g.galleryID LIMIT 1) AS image
            FROM Deal d LEFT JOIN Seller s ON s.profileID = d.profileID ";

        public static Task<List<Entity.Deal>> GetAllDeals(DealSearchModel search)
        {
            // A sellerID of 0 lists the deals of every seller; any other value restricts the list
            // to that seller.
            return Task.FromResult(Find(search, search.sellerID, search.sellerID == 0));
        }

        public static Task<List<Entity.Deal>> GetAllSellerDeals(MealSearchModel search)
        {
            return Task.FromResult(Find(search, search.sellerID, false));
        }

        static List<Entity.Deal> Find(SearchModel search, int sellerID, bool allSellers)
        {
            // When @p0 is 1, the seller condition is true for every row. Columns begins and ends
            // with a space, so it joins the surrounding text without any extra spacing. COUNT(*)
            // OVER () gives the filtered total before the paging that Meal.Page appends.
            string sql = "SELECT COUNT(*) OVER () AS TotalRecords," + Columns +
                @"WHERE d.isDeleted = 0 AND (@p0 = 1 OR d.profileID = @p1)
                AND (@p2 = '' OR d.title LIKE '%' || @p2 || '%' OR d.description LIKE '%' || @p2 || '%')" +
                Meal.Page(search, "d", "title", "title", "description", "isActive", "dealID", "price");
            // The arguments are, in order, the all-sellers flag (@p0), the seller id (@p1) and the
            // filter text (@p2), which is "" when null.
            return Db.List<Entity.Deal>(sql, allSellers ? 1 : 0, sellerID, search.SearchedFilterText ?? "");
        }

        public static Task<Entity.Deal> GetDealByID(int dealID)
        {
            // When no deal matches, the result is an empty deal with an empty item list.
            return Task.FromResult(new Facade.DealFacade().GetDealByID(dealID, null));
        }

        public static Task<List<DealItem>> GetDealItemByID(int dealID)
        {
            return Task.FromResult(new Facade.DealFacade().ListDealItemsByDealID(dealID, null));
        }

        public static Task<List<Entity.Meal>> GetSellerMeal(int sellerProfileID)
        {
            return Task.FromResult(new Facade.MealFacade().ListMealBySellerID(sellerProfileID, null));
        }

        /// <summary>Saves the deal, its meals (MealItemIds, else dealItemList; kept as they are when neither is given)
        /// and its picture (image, a new Gallery row), and notes it in the actor's timeline.</summary>
        public static Task<string> AddEditDeal(Entity.Deal deal, string actorName)
        {
            var facade = new Facade.DealFacade();
            // The meal ids are gathered before the deal is saved, because UpdateDeal deletes the
            // deal's DealItem rows. When neither list is given, the current items are read first
            // so they can be inserted again unchanged. For example, "4, 7,,4" gives [4, 7, 4]:
            // blank entries are dropped and the surrounding spaces are accepted. A non-numeric
            // entry throws before anything is written, and a null mealID becomes 0.
            List<int> mealIDs = deal.MealItemIds != null
                ? deal.MealItemIds.Split(',').Where(s => s.Trim() != "").Select(s => Convert.ToInt32(s)).ToList()
                : (deal.dealItemList != null && deal.dealItemList.Count > 0 ? deal.dealItemList : facade.ListDealItemsByDealID(deal.dealID ?? 0, null))
                    .Select(i => i.mealID ?? 0).ToList();
            // A null or 0 dealID means a new deal. InsertDeal writes the new id back onto the
            // deal, and the items, gallery and flag below depend on it.
            if (deal.dealID > 0)
                facade.UpdateDeal(deal, null);
            else
                facade.InsertDeal(deal, null);
            // Distinct inserts each meal only once, so [4, 7, 4] produces two items.
            foreach (int mealID in mealIDs.Distinct())
                facade.InsertDealItem(new DealItem { dealID = deal.dealID, mealID = mealID }, null);
            // A new Gallery row is added only when the deal has no undeleted picture with this
            // filename, so saving the same deal again does not duplicate it.
            if (!string.IsNullOrEmpty(deal.image) && Db.Scalar<int>("SELECT COUNT(*) FROM Gallery WHERE dealID = @p0 AND filename = @p1 AND isDeleted = 0", deal.dealID, deal.image) == 0)
                facade.InsertGallery(new Gallery { filename = deal.image, dealID = deal.dealID.Value, sellerID = deal.profileID }, null);
            if (deal.isDealOftheDay)
                facade.ChangeAllDealoftheDay(deal.dealID.Value, null);
            Timeline.Log(deal.modifiedBy, actorName, "Saved the deal \"" + deal.title + "\"");
            return Task.FromResult("1");
        }

        public static Task<string> DeleteDeal(Entity.Deal deal)
        {
            // This is a soft delete, and unlike the save it is not logged to the timeline.
            int n = Db.Execute("UPDATE Deal SET isDeleted = 1, modifiedBy = @p1 WHERE dealID = @p0", deal.dealID, deal.modifiedBy);
            return Task.FromResult(n > 0 ? "1" : "0");
        }

        public static Task<string> MarkDealActive(Entity.Deal deal)
        {
            // The flag is sent as 1 or 0, bound to @p2, after the id (@p0) and modifiedBy (@p1).
            int n = Db.Execute("UPDATE Deal SET isActive = @p2, modifiedBy = @p1 WHERE dealID = @p0", deal.dealID, deal.modifiedBy, deal.isActive ? 1 : 0);
            return Task.FromResult(n > 0 ? "1" : "0");
        }
    }
}
