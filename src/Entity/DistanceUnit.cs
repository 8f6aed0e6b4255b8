/*
 * Lookup pair of a distance unit ID and its name.
 */
namespace Entity
{
    public class DistanceUnit
    {
        public int distanceUnitID { get; set; }
        public string name { get; set; }
    }
}
