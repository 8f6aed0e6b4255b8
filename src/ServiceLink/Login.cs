using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    public static class Login
    {
        public static Task<SessionObject> LoginMethod(LoginRequestModel request)
        {
            throw new NotImplementedException();
        }

        public static Task<int> ChangePassword(ChangePasswordModel model)
        {
            throw new NotImplementedException();
        }

        public static Task<int> RecoverPassword(int profileID, string encryptedPassword)
        {
            throw new NotImplementedException();
        }
    }
}
