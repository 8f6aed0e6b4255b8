/*
 * Pairs a profile ID with the new password text to store.
 */
namespace Entity
{
    public class ChangePasswordModel
    {
        public int profileID { get; set; }
        public string password { get; set; }
    }
}
