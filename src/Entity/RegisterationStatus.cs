/*
 * Lookup pair of a registration status ID and its name.
 */
namespace Entity
{
    public class RegisterationStatus
    {
        public int registrationStatusID { get; set; }
        public string name { get; set; }
    }
}
