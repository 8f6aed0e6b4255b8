using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    public static class Meal
    {
        /// <summary>Columns and FROM of a meal row with its seller's folder and display title and its first picture (alias m).</summary>
        internal const string Columns = @" m.mealID, m.profileID, m.title, m.description, m.price, m.category, m.subCategoryID,
            m.mealTypeID, m.deliveryTime, m.isActive, m.isFeature, m.isSpeciality, m.modifiedBy, s.FolderID, s.displayTitle,
            (SELECT g.filename FROM Gallery g WHERE g.mealID = m.mealID AND g.isDeleted = 0 ORDER BY g.galleryID LIMIT 1) AS image
            FROM Meal m LEFT JOIN Seller s ON s.profileID = m.profileID ";

        /// <summary>ORDER BY and LIMIT of a grid page: the sort column is kept only if it is one of the given columns.</summary>
        internal static string Page(SearchModel search, string alias, string fallback, params string[] columns)
        {
            // A qualified sort name such as "m.title" is cut to "title". Matching is
            // case-insensitive, but the whitelisted spelling is what goes into the SQL, and an
            // unknown name falls back.
            string column = (search.SortColumn ?? "").Trim();
            column = column.Substring(column.LastIndexOf('.') + 1);
            column = columns.FirstOrDefault(c => c.Equals(column, StringComparison.OrdinalIgnoreCase)) ?? fallback;
            // With no page size, LIMIT -1, which SQLite reads as no limit, returns every row.
            int size = search.PageSize > 0 ? search.PageSize : -1;
            // PageNumber 3 with PageSize 25 gives OFFSET 50; a PageNumber below 1 is read as 1.
            int offset = search.PageSize > 0 ? (Math.Max(search.PageNumber, 1) - 1) * search.PageSize : 0;
            return " ORDER BY " + alias + "." + column + (search.SortDirection == SortingDirection.Descending ? " DESC" : " ASC") + " LIMIT " + size + " OFFSET " + offset;
        }

        public static Task<List<Entity.Meal>> GetAllMeals(MealSearchModel search)
        {
            // sellerID 0 lists every seller's meals; any other value lists only that seller's.
            return Task.FromResult(Find(search, search.sellerID == 0));
        }

        public static Task<List<Entity.Meal>> GetAllSellerMeals(MealSearchModel search)
        {
            // This is always restricted to search.sellerID.
            return Task.FromResult(Find(search, false));
        }

        static List<Entity.Meal> Find(MealSearchModel search, bool allSellers)
        {
            // @p0 = 1 drops the owner condition. The category match works as in
            // MealFacade.PublicFilter. Deleted meals are excluded, but inactive ones are listed.
            string sql = "SELECT COUNT(*) OVER () AS TotalRecords," + Columns +
                @"WHERE m.isDeleted = 0 AND (@p0 = 1 OR m.profileID = @p1)
                AND (@p2 = 0 OR ',' || REPLACE(IFNULL(m.category, ''), ' ', '') || ',' LIKE '%,' || @p2 || ',%')
                AND (@p3 = 0 OR m.isFeature = 1) AND (@p4 = 0 OR m.isSpeciality = 1)
                AND (@p5 = '' OR m.title LIKE '%' || @p5 || '%' OR m.description LIKE '%' || @p5 || '%')" +
                Page(search, "m", "title", "title", "description", "isActive", "mealID", "price");
            return Db.List<Entity.Meal>(sql, allSellers ? 1 : 0, search.sellerID, search.CategoryID, search.IsFeatured,
                search.IsSpeciality, search.SearchedFilterText ?? "");
        }

        public static Task<Entity.Meal> GetMealByID(int mealID)
        {
            return Task.FromResult(new Facade.MealFacade().GetMealByID(mealID, null));
        }

        /// <summary>Saves the meal, then its pictures (new ones added, isDeleted ones removed) and meal types likewise.</summary>
        public static Task<string> AddEditMeal(Entity.Meal meal)
        {
            var facade = new Facade.MealFacade();
            // This is computed before the insert, which sets mealID. A null or non-positive mealID
            // means a new meal.
            bool isNew = !(meal.mealID > 0);
            if (!isNew)
                facade.UpdateMeal(meal, null);
            else
                meal.mealID = facade.InsertMeal(meal, null);

            // Only pictures marked deleted with an id, or new pictures with a file name, are acted
            // on. Kept existing pictures and deleted new ones are ignored.
            foreach (Gallery g in meal.galleryItemList ?? new List<Gallery>())
            {
                if (g.isDeleted && g.galleryID > 0)
                    facade.DeleteMealGalleryItem(g.galleryID, null);
                else if (!g.isDeleted && g.galleryID == 0 && !string.IsNullOrEmpty(g.filename))
                {
                    // mealID has a value on both branches above.
                    g.mealID = meal.mealID.Value;
                    // The picture's owner defaults to the meal's owner.
                    g.sellerID = g.sellerID > 0 ? g.sellerID : meal.profileID;
                    facade.InsertGallery(g, null);
                }
            }
            foreach (MealItemTypes t in meal.MealTypesList ?? new List<MealItemTypes>())
            {
                // Types are soft-deleted. The NOT EXISTS check stops duplicate live rows; a
                // deleted row is not revived, and a new row is added instead.
                if (t.isDeleted)
                    Db.Execute("UPDATE MealItemTypes SET isDeleted = 1 WHERE mealID = @p0 AND typeID = @p1", meal.mealID, t.typeID);
                else
                    Db.Execute(@"INSERT INTO MealItemTypes (mealID, typeID) SELECT @p0, @p1
                        WHERE NOT EXISTS (SELECT 1 FROM MealItemTypes WHERE mealID = @p0 AND typeID = @p1 AND isDeleted = 0)", meal.mealID, t.typeID);
            }
            Timeline.Log(meal.modifiedBy, isNew ? "Meal added" : "Meal edited", meal.title);
            return Task.FromResult("1");
        }

        public static Task<string> DeleteMeal(Entity.Meal meal)
        {
            return Set("isDeleted = 1", meal, true, "Meal deleted");
        }

        public static Task<string> MarkMealActive(Entity.Meal meal)
        {
            return Set("isActive = @p2", meal, meal.isActive, meal.isActive ? "Meal activated" : "Meal deactivated");
        }

        public static Task<string> MarkMealFeatured(Entity.Meal meal)
        {
            return Set("isFeature = @p2", meal, meal.isFeature, meal.isFeature ? "Meal featured" : "Meal no longer featured");
        }

        public static Task<string> MarkMealSpeciality(Entity.Meal meal)
        {
            return Set("isSpeciality = @p2", meal, meal.isSpeciality, meal.isSpeciality ? "Meal made a speciality" : "Meal no longer a speciality");
        }

        static Task<string> Set(string assignment, Entity.Meal meal, bool value, string action)
        {
            // The assignment comes only from this class. @p0 is the id, @p1 is modifiedBy, and @p2
            // is the flag as 1 or 0.
            int n = Db.Execute("UPDATE Meal SET " + assignment + ", modifiedBy = @p1 WHERE mealID = @p0", meal.mealID, meal.modifiedBy, value ? 1 : 0);
            if (n > 0) Timeline.Log(meal.modifiedBy, action, "Meal " + meal.mealID);
            return Task.FromResult(n > 0 ? "1" : "0");
        }
    }
}
