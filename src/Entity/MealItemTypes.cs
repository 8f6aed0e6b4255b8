/*
 * Links a meal type ID to a nullable meal ID, with deleted and active flags.
 */
namespace Entity
{
    public class MealItemTypes
    {
        public int typeID { get; set; }
        public int? mealID { get; set; }
        public bool isDeleted { get; set; }
        public bool isActive { get; set; }
    }
}
