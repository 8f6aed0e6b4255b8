/*
 * Queries and edits meals and their pictures for the public food search and for seller pages.
 * PublicFilter builds the shared WHERE text and SearchArgs builds its parameters in the same
 * order. This lets the list, count and popular queries apply the same filters, so a list page
 * agrees with its count. Deletes only set isDeleted, and inserts copy the new id back onto the
 * passed object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink.Facade
{
    public class MealFacade
    {
        /// <summary>WHERE of the public meal/deal searches over the table with the given alias and owner profile p; arguments from SearchArgs.</summary>
        internal static string PublicFilter(string alias)
        {
            // Parameters by position: @p0 is the country, @p1 the search text ('' means any), @p2
            // the longest delivery time, @p3 the lowest and @p4 the highest price (NULL means no
            // limit), and @p5 the category (0 means any). Rows whose country expression is NULL
            // pass every country. Spaces are removed from the comma list of categories and commas
            // are added round it, so "3, 12" becomes ",3,12,". Category 12 then matches ",12," but
            // category 1 does not.
            return (@" WHERE x.isActive = 1 AND x.isDeleted = 0 AND p.isActive = 1 AND p.isDeleted = 0
                AND p.profileID IN " + ServiceLink.Seller.ActiveProfileIDs + @"
                AND IFNULL(" + ServiceLink.Seller.CountryOf + @", @p0) = @p0
                AND (@p1 = '' OR x.title LIKE '%' || @p1 || '%' OR x.description LIKE '%' || @p1 || '%')
                AND (@p2 IS NULL OR x.deliveryTime <= @p2) AND (@p3 IS NULL OR x.price >= @p3) AND (@p4 IS NULL OR x.price <= @p4)
                AND (@p5 = 0 OR ',' || REPLACE(IFNULL(x.category, ''), ' ', '') || ',' LIKE '%,' || @p5 || ',%') ").Replace("x.", alias + ".");
        }

        internal static object[] SearchArgs(int countryID, string term, string deliveryTime, string startPrice, string endPrice, int categoryID, params object[] more)
        {
            // Values follow PublicFilter's @p0 to @p5. A null term becomes '' so the text filter
            // is off. Extra values such as limit and offset follow as @p6 onward.
            var args = new List<object> { countryID, term ?? "", Number(deliveryTime), Number(startPrice), Number(endPrice), categoryID };
            args.AddRange(more);
            return args.ToArray();
        }

        /// <summary>The number in a search field, or null (no filter) when it holds none.</summary>
        internal static object Number(string text)
        {
            double value;
            // Parsed with the invariant culture, so "12.5" gives 12.5 in any locale. Empty or
            // non-numeric text gives null, which PublicFilter reads as no limit.
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? (object)value : null;
        }

        public double GetMealMaxPrice(string conn)
        {
            // IFNULL gives 0 when there is no active meal.
            return Db.Scalar<double>("SELECT IFNULL(MAX(price), 0) FROM Meal WHERE isActive = 1 AND isDeleted = 0");
        }

        /// <summary>The country's featured and most ordered meals first.</summary>
        public List<Entity.Meal> GetPopularFoods(int countryID, string term, string conn)
        {
            // Featured meals come first, then meals named on the most order lines, then the
            // newest. Only the country and term filters apply, and at most ten rows are returned.
            return Db.List<Entity.Meal>("SELECT" + Meal.Columns + "JOIN Profile p ON p.profileID = m.profileID" + PublicFilter("m") +
                "ORDER BY m.isFeature DESC, (SELECT COUNT(*) FROM OrderItem oi WHERE oi.mealID = m.mealID) DESC, m.mealID DESC LIMIT 10",
                SearchArgs(countryID, term, "", "", "", 0));
        }

        public List<Entity.Meal> GetAllFoods(int countryID, string term, int pageIndex, int pageSize, string deliveryTime, string startPrice, string endPrice, int categoryID, string conn)
        {
            // The offset comes from a 1-based page: page 3 with size 10 skips 20 rows. A page
            // below 1 counts as page 1.
            return Db.List<Entity.Meal>("SELECT" + Meal.Columns + "JOIN Profile p ON p.profileID = m.profileID" + PublicFilter("m") +
                "ORDER BY m.mealID DESC LIMIT @p6 OFFSET @p7",
                SearchArgs(countryID, term, deliveryTime, startPrice, endPrice, categoryID, pageSize, (Math.Max(pageIndex, 1) - 1) * pageSize));
        }

        public int GetAllFoodsCount(int countryID, string term, string deliveryTime, string startPrice, string endPrice, int categoryID, string conn)
        {
            // Uses the same filter and arguments as GetAllFoods but without paging, so it gives
            // that list's total.
            return Db.Scalar<int>("SELECT COUNT(*) FROM Meal m JOIN Profile p ON p.profileID = m.profileID" + PublicFilter("m"),
                SearchArgs(countryID, term, deliveryTime, startPrice, endPrice, categoryID));
        }

        /// <summary>One meal with its pictures and meal types; an empty meal when there is none.</summary>
        public Entity.Meal GetMealByID(int mealID, string conn)
        {
            Entity.Meal meal = Db.One<Entity.Meal>("SELECT" + Meal.Columns + "WHERE m.mealID = @p0", mealID);
            meal.galleryItemList = GetGalleryByMealID(mealID, conn);
            // Meal types marked deleted are left out, but inactive ones are kept.
            meal.MealTypesList = Db.List<MealItemTypes>("SELECT typeID, mealID, isActive, isDeleted FROM MealItemTypes WHERE mealID = @p0 AND isDeleted = 0", mealID);
            return meal;
        }

        public List<Gallery> GetGalleryByMealID(int mealID, string conn)
        {
            return Db.List<Gallery>("SELECT * FROM Gallery WHERE mealID = @p0 AND isDeleted = 0 ORDER BY galleryID", mealID);
        }

        public List<Entity.Meal> ListMealBySellerID(int profileID, string conn)
        {
            // The seller's own list keeps inactive meals, leaves out deleted ones and sorts by
            // title.
            return Db.List<Entity.Meal>("SELECT" + Meal.Columns + "WHERE m.profileID = @p0 AND m.isDeleted = 0 ORDER BY m.title", profileID);
        }

        /// <summary>A new meal is active; its id is written back onto the meal.</summary>
        public int InsertMeal(Entity.Meal meal, string conn)
        {
            // Booleans are stored as 1 and 0, and a subCategoryID of 0 is stored as NULL. The
            // price is cast to double for the query.
            meal.mealID = Db.Insert(@"INSERT INTO Meal (profileID, title, description, price, category, subCategoryID, mealTypeID, deliveryTime, isFeature, isSpeciality, modifiedBy)
                VALUES (@p0, @p1, @p2, @p3, @p4, NULLIF(@p5, 0), @p6, @p7, @p8, @p9, @p10)",
                meal.profileID, meal.title, meal.description, (double)meal.price, meal.category, meal.subCategoryID, meal.mealTypeID, meal.deliveryTime,
                meal.isFeature ? 1 : 0, meal.isSpeciality ? 1 : 0, meal.modifiedBy);
            return meal.mealID.Value;
        }

        public int UpdateMeal(Entity.Meal meal, string conn)
        {
            // Every listed column is overwritten, so the caller must send the whole meal.
            // isFeature and isSpeciality are not changed here.
            return Db.Execute(@"UPDATE Meal SET title = @p1, description = @p2, price = @p3, category = @p4, subCategoryID = NULLIF(@p5, 0),
                mealTypeID = @p6, deliveryTime = @p7, modifiedBy = @p8 WHERE mealID = @p0",
                meal.mealID, meal.title, meal.description, (double)meal.price, meal.category, meal.subCategoryID, meal.mealTypeID, meal.deliveryTime, meal.modifiedBy);
        }

        /// <summary>A picture of a meal or of a deal; its id is written back.</summary>
        public int InsertGallery(Gallery gallery, string conn)
        {
            // A galleryTypeID of 0 or NULL becomes 1. Owner ids of 0 are stored as NULL, so the
            // picture is linked only to the meal, deal or seller that was given.
            gallery.galleryID = Db.Insert(@"INSERT INTO Gallery (galleryTypeID, filename, title, mealID, dealID, sellerID)
                VALUES (IFNULL(NULLIF(@p0, 0), 1), @p1, @p2, NULLIF(@p3, 0), NULLIF(@p4, 0), NULLIF(@p5, 0))",
                gallery.galleryTypeID, gallery.filename, gallery.title, gallery.mealID, gallery.dealID, gallery.sellerID);
            return gallery.galleryID;
        }

        /// <summary>The profile whose meal or deal the picture belongs to; 0 when there is none.</summary>
        public int GetGalleryItemOwnerID(int galleryID, string conn)
        {
            // The meal's owner wins over the deal's owner, and either one wins over the picture's
            // own sellerID.
            return Db.Scalar<int>(@"SELECT COALESCE(m.profileID, d.profileID, g.sellerID) FROM Gallery g LEFT JOIN Meal m ON m.mealID = g.mealID
                LEFT JOIN Deal d ON d.dealID = g.dealID WHERE g.galleryID = @p0", galleryID);
        }

        public bool DeleteMealGalleryItem(int galleryID, string conn)
        {
            // Soft delete. It returns true whenever the id exists, even if the row was already
            // marked deleted.
            return Db.Execute("UPDATE Gallery SET isDeleted = 1 WHERE galleryID = @p0", galleryID) > 0;
        }

        public bool DeleteMeal(int mealID, string conn)
        {
            return Db.Execute("UPDATE Meal SET isDeleted = 1 WHERE mealID = @p0", mealID) > 0;
        }
    }
}
