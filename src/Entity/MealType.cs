/*
 * Lookup pair of a meal type ID and its name.
 */
namespace Entity
{
    public class MealType
    {
        public int typeID { get; set; }
        public string name { get; set; }
    }
}
