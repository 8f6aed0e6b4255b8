/*
 * Lookup pair of a filter ID and its name.
 */
namespace Entity
{
    public class UserFilters
    {
        public int filterID { get; set; }
        public string name { get; set; }
    }
}
