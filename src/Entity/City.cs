/*
 * City lookup row that also holds the ID of its country.
 */
namespace Entity
{
    public class City
    {
        public int countryID { get; set; }
        public int cityID { get; set; }
        public string name { get; set; }
    }
}
