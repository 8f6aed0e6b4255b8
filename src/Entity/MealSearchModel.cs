/*
 * Grid search for meals by seller, category and title, plus integer filters for featured and
 * speciality.
 */
namespace Entity
{
    public class MealSearchModel : SearchModel
    {
        public int sellerID { get; set; }
        public int CategoryID { get; set; }
        public int IsFeatured { get; set; }
        public int IsSpeciality { get; set; }
        public string title { get; set; }
    }
}
