using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    public static class Meal
    {
        public static Task<List<Entity.Meal>> GetAllMeals(MealSearchModel search)
        {
            throw new NotImplementedException();
        }

        public static Task<List<Entity.Meal>> GetAllSellerMeals(MealSearchModel search)
        {
            throw new NotImplementedException();
        }

        public static Task<Entity.Meal> GetMealByID(int mealID)
        {
            throw new NotImplementedException();
        }

        public static Task<string> AddEditMeal(Entity.Meal meal)
        {
            throw new NotImplementedException();
        }

        public static Task<string> DeleteMeal(Entity.Meal meal)
        {
            throw new NotImplementedException();
        }

        public static Task<string> MarkMealActive(Entity.Meal meal)
        {
            throw new NotImplementedException();
        }

        public static Task<string> MarkMealFeatured(Entity.Meal meal)
        {
            throw new NotImplementedException();
        }

        public static Task<string> MarkMealSpeciality(Entity.Meal meal)
        {
            throw new NotImplementedException();
        }
    }
}
