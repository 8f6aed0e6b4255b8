/*
 * One deal line: nullable item, deal and meal IDs, with a title and a price.
 */
namespace Entity
{
    public class DealItem
    {
        public int? itemID { get; set; }
        public int? dealID { get; set; }
        public int? mealID { get; set; }
        public string title { get; set; }
        public decimal price { get; set; }
    }
}
