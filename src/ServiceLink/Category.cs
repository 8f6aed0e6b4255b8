/*
 * Category rows are listed, fetched, added or edited, soft-deleted and switched active or inactive
 * through Db, and each result is wrapped in an already completed Task. Every query skips rows
 * whose isDeleted is set, so a deleted category can no longer be read or changed. Writes return
 * "1" or "0" as a success flag, and a change is logged to Timeline only when a row was actually
 * written.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    public static class Category
    {
        public static Task<List<Entity.Category>> GetAllCategories(CategorySearchModel search)
        {
            // A null filter becomes "", and the "@p0 = ''" test then lets every undeleted row
            // through; otherwise a row matches when its name or description contains the text.
            // COUNT(*) OVER () puts the size of the whole filtered set on each row, computed
            // before any LIMIT that SortPage.Tail appends.
            return Task.FromResult(Db.List<Entity.Category>(
                "SELECT categoryID, name, description, isActive, createdBy, modifiedBy, COUNT(*) OVER () AS TotalRecords FROM Category " +
                "WHERE isDeleted = 0 AND (@p0 = '' OR name LIKE '%' || @p0 || '%' OR description LIKE '%' || @p0 || '%')" +
                SortPage.Tail(search, "name", "description", "isActive"),
                search.SearchedFilterText ?? ""));
        }

        public static Task<Entity.Category> GetCategoryByID(int categoryID)
        {
            // Db.One gives an empty Category, not null, when the id is missing or deleted.
            return Task.FromResult(Db.One<Entity.Category>(
                "SELECT categoryID, name, description, isActive, createdBy, modifiedBy FROM Category WHERE categoryID = @p0 AND isDeleted = 0", categoryID));
        }

        /// <summary>Insert when categoryID is 0 (active), else update name and description; the caller sets createdBy on both.</summary>
        public static Task<string> AddEditCategory(Entity.Category category)
        {
            if (category.categoryID == 0)
            {
                // Db.Insert returns the new rowid, and the code writes it back so the caller's
                // object carries the new id.
                category.categoryID = Db.Insert("INSERT INTO Category (name, description, isActive, createdBy) VALUES (@p0, @p1, 1, @p2)",
                    category.name, category.description, category.createdBy);
                Timeline.Log(category.createdBy, "Category added", category.name);
                return Task.FromResult("1");
            }
            // The update matches no row when the id is unknown or already deleted; then nothing is
            // logged and "0" is returned.
            int rows = Db.Execute("UPDATE Category SET name = @p1, description = @p2, modifiedBy = @p3 WHERE categoryID = @p0 AND isDeleted = 0",
                category.categoryID, category.name, category.description, category.createdBy);
            if (rows > 0) Timeline.Log(category.createdBy, "Category edited", category.name);
            return Task.FromResult(rows > 0 ? "1" : "0");
        }

        public static Task<string> DeleteCategory(Entity.Category category)
        {
            // Because of the isDeleted = 0 condition, deleting the same category twice matches
            // nothing the second time, so it returns "0" and the deletion is logged only once.
            int rows = Db.Execute("UPDATE Category SET isDeleted = 1, modifiedBy = @p1 WHERE categoryID = @p0 AND isDeleted = 0", category.categoryID, category.modifiedBy);
            if (rows > 0) Timeline.Log(category.modifiedBy, "Category deleted", "Category " + category.categoryID);
            return Task.FromResult(rows > 0 ? "1" : "0");
        }

        public static Task<string> MarkCategoryActive(Entity.Category category)
        {
            int rows = Db.Execute("UPDATE Category SET isActive = @p1, modifiedBy = @p2 WHERE categoryID = @p0 AND isDeleted = 0", category.categoryID, category.isActive, category.modifiedBy);
            if (rows > 0) Timeline.Log(category.modifiedBy, category.isActive ? "Category activated" : "Category deactivated", "Category " + category.categoryID);
            return Task.FromResult(rows > 0 ? "1" : "0");
        }
    }
}
