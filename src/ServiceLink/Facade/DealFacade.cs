/*
 * Deals are read and written through Db for the public pages and for admin saves. The public list
 * and its count share MealFacade's filter and arguments, so the total agrees with the pages.
 * GetDealByID combines the deal row with its items. UpdateDeal removes a deal's items, so callers
 * must call InsertDealItem afterwards for each meal they keep. The deal of the day is moved by
 * rewriting the flag on every deal.
 */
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
            // IFNULL turns the MAX of an empty set into 0, so the result is 0 when there is no
            // active deal.
            return Db.Scalar<double>("SELECT IFNULL(MAX(price), 0) FROM Deal WHERE isActive = 1 AND isDeleted = 0");
        }

        public List<Entity.Deal> GetAllDeals(int countryID, string term, int pageIndex, int pageSize, string deliveryTime, string startPrice, string endPrice, int categoryID, string conn)
        {
            // pageSize and the offset are the last two arguments and are bound as @p6 and @p7. The
            // offset is (page − 1) × size, with any page below 1 treated as 1. For example, page 3
            // with size 10 gives OFFSET 20, and page 0 gives OFFSET 0.
            return Db.List<Entity.Deal>("SELECT" + Deal.Columns + "JOIN Profile p ON p.profileID = d.profileID" + MealFacade.PublicFilter("d") +
                "ORDER BY d.dealID DESC LIMIT @p6 OFFSET @p7",
                MealFacade.SearchArgs(countryID, term, deliveryTime, startPrice, endPrice, categoryID, pageSize, (Math.Max(pageIndex, 1) - 1) * pageSize));
        }

        public int GetAllDealsCount(int countryID, string term, string deliveryTime, string startPrice, string endPrice, int categoryID, string conn)
        {
            // This uses the same join, filter and arguments without paging, so the count matches
            // the set that GetAllDeals pages through.
            return Db.Scalar<int>("SELECT COUNT(*) FROM Deal d JOIN Profile p ON p.profileID = d.profileID" + MealFacade.PublicFilter("d"),
                MealFacade.SearchArgs(countryID, term, deliveryTime, startPrice, endPrice, categoryID));
        }

        /// <summary>The deal of the day, else the newest active deal; an empty deal when there is none.</summary>
        public Entity.Deal GetTopDeal(string conn)
        {
            // Sorting on isDealOftheDay DESC puts the flagged deal first; otherwise the highest
            // dealID wins. Only deals whose seller is in Seller.ActiveProfileIDs are considered.
            return Db.One<Entity.Deal>("SELECT" + Deal.Columns + "WHERE d.isActive = 1 AND d.isDeleted = 0 AND d.profileID IN " + ServiceLink.Seller.ActiveProfileIDs + " ORDER BY d.isDealOftheDay DESC, d.dealID DESC LIMIT 1");
        }

        /// <summary>One deal with its items; an empty deal when there is none.</summary>
        public Entity.Deal GetDealByID(int dealID, string conn)
        {
            Entity.Deal deal = Db.One<Entity.Deal>("SELECT" + Deal.Columns + "WHERE d.dealID = @p0", dealID);
            // The items are loaded even when no deal matched, and in that case the list is empty.
            deal.dealItemList = ListDealItemsByDealID(dealID, conn);
            return deal;
        }

        public List<DealItem> ListDealItemsByDealID(int dealID, string conn)
        {
            // The LEFT JOIN keeps items whose meal row is missing, with a null title and price.
            return Db.List<DealItem>(@"SELECT i.itemID, i.dealID, i.mealID, m.title, m.price FROM DealItem i
                LEFT JOIN Meal m ON m.mealID = i.mealID WHERE i.dealID = @p0 ORDER BY i.itemID", dealID);
        }

        /// <summary>A new deal is active; its id is written back onto the deal.</summary>
        public int InsertDeal(Entity.Deal deal, string conn)
        {
            // The price is cast to double and the flag is sent as 1 or 0. The new rowid becomes
            // the deal's id.
            deal.dealID = Db.Insert(@"INSERT INTO Deal (profileID, title, description, price, category, deliveryTime, isDealOftheDay, modifiedBy)
                VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                deal.profileID, deal.title, deal.description, (double)deal.price, deal.category, deal.deliveryTime, deal.isDealOftheDay ? 1 : 0, deal.modifiedBy);
            return deal.dealID.Value;
        }

        /// <summary>Updates the deal and drops its items: the caller inserts the chosen ones again.</summary>
        public int UpdateDeal(Entity.Deal deal, string conn)
        {
            int n = Db.Execute(@"UPDATE Deal SET title = @p1, description = @p2, price = @p3, category = @p4, deliveryTime = @p5,
                isDealOftheDay = @p6, modifiedBy = @p7 WHERE dealID = @p0",
                deal.dealID, deal.title, deal.description, (double)deal.price, deal.category, deal.deliveryTime, deal.isDealOftheDay ? 1 : 0, deal.modifiedBy);
            // The items are deleted even when the update matched no row, and n counts only the
            // updated deals.
            Db.Execute("DELETE FROM DealItem WHERE dealID = @p0", deal.dealID);
            return n;
        }

        public int InsertDealItem(DealItem item, string conn)
        {
            item.itemID = Db.Insert("INSERT INTO DealItem (dealID, mealID) VALUES (@p0, @p1)", item.dealID, item.mealID);
            return item.itemID.Value;
        }

        public int ChangeAllDealoftheDay(int dealID, string conn)
        {
            // (dealID = @p0) evaluates to 1 for the chosen deal and 0 for every other deal, and
            // the WHERE clause rewrites only the rows whose flag differs. For example, with deal 1
            // flagged and deal 3 chosen, deal 1 is set to 0 and deal 3 to 1, and the method
            // returns 2.
            return Db.Execute("UPDATE Deal SET isDealOftheDay = (dealID = @p0) WHERE isDealOftheDay <> (dealID = @p0)", dealID);
        }

        public int InsertGallery(Gallery gallery, string conn)
        {
            // The gallery insert is delegated to MealFacade, so deals and meals share the same
            // Gallery logic.
            return new MealFacade().InsertGallery(gallery, conn);
        }

        public List<Gallery> ListGalleryByDealID(int dealID, string conn)
        {
            return Db.List<Gallery>("SELECT * FROM Gallery WHERE dealID = @p0 AND isDeleted = 0 ORDER BY galleryID", dealID);
        }

        public bool DeleteDeal(int dealID, string conn)
        {
            // The result is true whenever the id exists, including a deal that was already
            // deleted.
            return Db.Execute("UPDATE Deal SET isDeleted = 1 WHERE dealID = @p0", dealID) > 0;
        }
    }
}
