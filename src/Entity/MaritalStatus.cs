/*
 * Lookup pair of a marital status ID and its name.
 */
namespace Entity
{
    public class MaritalStatus
    {
        public int maritalStatusID { get; set; }
        public string name { get; set; }
    }
}
