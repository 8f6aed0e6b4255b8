/*
 * Country settings row with active and halal flags, currency and distance unit given both by ID
 * and by display text, and a rate held as a string.
 */
namespace Entity
{
    public class Country
    {
        public int countryID { get; set; }
        public int modifiedBy { get; set; }
        public bool isActive { get; set; }
        public string currSign { get; set; }
        public string unit { get; set; }
        public bool isHalal { get; set; }
        public string rate { get; set; }
        public string name { get; set; }
        public int currencyID { get; set; }
        public int distanceUnitID { get; set; }
    }
}
