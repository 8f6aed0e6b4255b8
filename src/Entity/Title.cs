/*
 * Lookup pair of a title ID and its name.
 */
namespace Entity
{
    public class Title
    {
        public int titleID { get; set; }
        public string name { get; set; }
    }
}
