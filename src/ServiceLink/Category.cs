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
            throw new NotImplementedException();
        }

        public static Task<Entity.Category> GetCategoryByID(int categoryID)
        {
            throw new NotImplementedException();
        }

        public static Task<string> AddEditCategory(Entity.Category category)
        {
            throw new NotImplementedException();
        }

        public static Task<string> DeleteCategory(Entity.Category category)
        {
            throw new NotImplementedException();
        }

        public static Task<string> MarkCategoryActive(Entity.Category category)
        {
            throw new NotImplementedException();
        }
    }
}
