using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink.Facade
{
    public class UserFacade
    {
        public User GetUserByID(int profileID, string conn)
        {
            throw new NotImplementedException();
        }

        public User GetUserByEmail(string email, string conn)
        {
            throw new NotImplementedException();
        }

        public User CheckGoogleLogin(string email, string conn)
        {
            throw new NotImplementedException();
        }

        public User CheckFacebookLogin(string email, string conn)
        {
            throw new NotImplementedException();
        }

        public User CheckCustomLogin(string email, string encryptedPassword, string conn)
        {
            throw new NotImplementedException();
        }

        public int InsertUser(User user, string conn)
        {
            throw new NotImplementedException();
        }

        public int UpdateUser(User user, string conn)
        {
            throw new NotImplementedException();
        }

        public int InsertUserRole(UserRole role, string conn)
        {
            throw new NotImplementedException();
        }

        public bool UpdatePassword(int profileID, string oldEncrypted, string newEncrypted, string conn)
        {
            throw new NotImplementedException();
        }

        public int UpdateProfilePic(int profileID, string fileName, string conn)
        {
            throw new NotImplementedException();
        }

        public SubscriptionEmail CheckSubscriptionEmail(string email, string conn)
        {
            throw new NotImplementedException();
        }

        public int InsertSubscriptionEmail(SubscriptionEmail subscription, string conn)
        {
            throw new NotImplementedException();
        }

        public UserOffer CheckCouponExist(int offerID, int profileID, string conn)
        {
            throw new NotImplementedException();
        }

        public int InsertContactUs(Entity.ContactUs contactUs, string conn)
        {
            throw new NotImplementedException();
        }
    }
}
