/*
 * Lookup pair of a gender ID and its name.
 */
namespace Entity
{
    public class Gender
    {
        public int genderID { get; set; }
        public string name { get; set; }
    }
}
