/*
 * Login attempt: username and password, with the caller's IP address and machine signature.
 */
namespace Entity
{
    public class LoginRequestModel
    {
        public string username { get; set; }
        public string password { get; set; }
        public string IPAddress { get; set; }
        public string machineSignature { get; set; }
    }
}
