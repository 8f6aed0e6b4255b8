/*
 * Lookup pair of a rating ID and its name.
 */
namespace Entity
{
    public class Rating
    {
        public int ratingID { get; set; }
        public string name { get; set; }
    }
}
