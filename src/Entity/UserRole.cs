/*
 * Links a profile ID to a role ID and name; Admin uses role 1 and Buyer role 4.
 */
namespace Entity
{
    public class UserRole
    {
        public int profileID { get; set; }
        public int roleID { get; set; }
        public string name { get; set; }
    }
}
