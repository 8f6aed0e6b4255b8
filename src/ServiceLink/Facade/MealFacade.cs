using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink.Facade
{
    public class MealFacade
    {
        public double GetMealMaxPrice(string conn)
        {
            throw new NotImplementedException();
        }

        public List<Entity.Meal> GetPopularFoods(int countryID, string term, string conn)
        {
            throw new NotImplementedException();
        }

        public List<Entity.Meal> GetAllFoods(int countryID, string term, int pageIndex, int pageSize, string deliveryTime, string startPrice, string endPrice, int categoryID, string conn)
        {
            throw new NotImplementedException();
        }

        public int GetAllFoodsCount(int countryID, string term, string deliveryTime, string startPrice, string endPrice, int categoryID, string conn)
        {
            throw new NotImplementedException();
        }

        public Entity.Meal GetMealByID(int mealID, string conn)
        {
            throw new NotImplementedException();
        }

        public List<Gallery> GetGalleryByMealID(int mealID, string conn)
        {
            throw new NotImplementedException();
        }

        public List<Entity.Meal> ListMealBySellerID(int profileID, string conn)
        {
            throw new NotImplementedException();
        }

        public int InsertMeal(Entity.Meal meal, string conn)
        {
            throw new NotImplementedException();
        }

        public int UpdateMeal(Entity.Meal meal, string conn)
        {
            throw new NotImplementedException();
        }

        public int InsertGallery(Gallery gallery, string conn)
        {
            throw new NotImplementedException();
        }

        public bool DeleteMealGalleryItem(int galleryID, string conn)
        {
            throw new NotImplementedException();
        }

        public bool DeleteMeal(int mealID, string conn)
        {
            throw new NotImplementedException();
        }
    }
}
