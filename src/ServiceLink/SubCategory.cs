/*
 * Reads and changes SubCategory rows, running each query synchronously and returning an
 * already-completed Task. Rows are soft-deleted through isDeleted, and every query skips deleted
 * rows, so they can't be read, edited, deleted again or toggled. Each successful change is
 * followed by a Timeline.Log entry, and the string "1" or "0" tells the caller whether a row was
 * written.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    public static class SubCategory
    {
        public static Task<List<Entity.SubCategory>> GetAllSubCategories(SubCategorySearchModel search)
        {
            // A null or empty search text makes @p0 = '' true, so all undeleted rows match;
            // otherwise name or description must contain the text. COUNT(*) OVER () is computed
            // over all matching rows, so TotalRecords keeps the full count even if the appended
            // SortPage.Tail clause returns only part of them.
            return Task.FromResult(Db.List<Entity.SubCategory>(
                "SELECT subCategoryID, categoryID, name, description, isActive, createdBy, modifiedBy, COUNT(*) OVER () AS TotalRecords FROM SubCategory " +
                "WHERE isDeleted = 0 AND (@p0 = '' OR name LIKE '%' || @p0 || '%' OR description LIKE '%' || @p0 || '%')" +
                SortPage.Tail(search, "name", "description", "isActive"),
                search.SearchedFilterText ?? ""));
        }

        public static Task<Entity.SubCategory> GetSubCategoryByID(int subCategoryID)
        {
            return Task.FromResult(Db.One<Entity.SubCategory>(
                "SELECT subCategoryID, categoryID, name, description, isActive, createdBy, modifiedBy FROM SubCategory WHERE subCategoryID = @p0 AND isDeleted = 0", subCategoryID));
        }

        /// <summary>Insert when subCategoryID is 0 (active), else update category, name and description; the caller sets createdBy on both.</summary>
        public static Task<string> AddEditSubCategory(Entity.SubCategory subCategory)
        {
            // A categoryID of 0 or less becomes NULL: the insert stores no category, and in the
            // update COALESCE keeps the row's current category.
            object categoryID = subCategory.categoryID > 0 ? (object)subCategory.categoryID : null;
            if (subCategory.subCategoryID == 0)
            {
                subCategory.subCategoryID = Db.Insert("INSERT INTO SubCategory (categoryID, name, description, isActive, createdBy) VALUES (@p0, @p1, @p2, 1, @p3)",
                    categoryID, subCategory.name, subCategory.description, subCategory.createdBy);
                Timeline.Log(subCategory.createdBy, "Sub-category added", subCategory.name);
                return Task.FromResult("1");
            }
            // Editing a deleted or unknown id matches no row, so nothing is logged and "0" is
            // returned.
            int rows = Db.Execute("UPDATE SubCategory SET categoryID = COALESCE(@p1, categoryID), name = @p2, description = @p3, modifiedBy = @p4 WHERE subCategoryID = @p0 AND isDeleted = 0",
                subCategory.subCategoryID, categoryID, subCategory.name, subCategory.description, subCategory.createdBy);
            if (rows > 0) Timeline.Log(subCategory.createdBy, "Sub-category edited", subCategory.name);
            return Task.FromResult(rows > 0 ? "1" : "0");
        }

        public static Task<string> DeleteSubCategory(Entity.SubCategory subCategory)
        {
            int rows = Db.Execute("UPDATE SubCategory SET isDeleted = 1, modifiedBy = @p1 WHERE subCategoryID = @p0 AND isDeleted = 0", subCategory.subCategoryID, subCategory.modifiedBy);
            // Because logging waits for a changed row, a repeated delete of the same id returns
            // "0" and adds no second entry.
            if (rows > 0) Timeline.Log(subCategory.modifiedBy, "Sub-category deleted", "Sub-category " + subCategory.subCategoryID);
            return Task.FromResult(rows > 0 ? "1" : "0");
        }

        public static Task<string> MarkSubCategoryActive(Entity.SubCategory subCategory)
        {
            int rows = Db.Execute("UPDATE SubCategory SET isActive = @p1, modifiedBy = @p2 WHERE subCategoryID = @p0 AND isDeleted = 0", subCategory.subCategoryID, subCategory.isActive, subCategory.modifiedBy);
            if (rows > 0) Timeline.Log(subCategory.modifiedBy, subCategory.isActive ? "Sub-category activated" : "Sub-category deactivated", "Sub-category " + subCategory.subCategoryID);
            return Task.FromResult(rows > 0 ? "1" : "0");
        }
    }
}
