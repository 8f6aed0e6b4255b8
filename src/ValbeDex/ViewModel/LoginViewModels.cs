/*
 * Holds sign-in form data (user name and password) and password-change data, where the old and new
 * passwords travel with the profile id and the user.
 */
using Entity;

namespace ValbeDex.ViewModel.Login
{
    public class ChangePassword
    {
        public int ProfileID { get; set; }
        public User User { get; set; }
        public string OldPassword { get; set; }
        public string Password { get; set; }
    }

    public class LoginViewModel
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
