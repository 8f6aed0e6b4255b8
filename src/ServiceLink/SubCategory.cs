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
            throw new NotImplementedException();
        }

        public static Task<Entity.SubCategory> GetSubCategoryByID(int subCategoryID)
        {
            throw new NotImplementedException();
        }

        public static Task<string> AddEditSubCategory(Entity.SubCategory subCategory)
        {
            throw new NotImplementedException();
        }

        public static Task<string> DeleteSubCategory(Entity.SubCategory subCategory)
        {
            throw new NotImplementedException();
        }

        public static Task<string> MarkSubCategoryActive(Entity.SubCategory subCategory)
        {
            throw new NotImplementedException();
        }
    }
}
