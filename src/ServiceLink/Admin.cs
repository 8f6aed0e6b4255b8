using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    public static class Admin
    {
        public static Task<List<Profile>> GetAllAdmin(AdminSearchModel search)
        {
            throw new NotImplementedException();
        }

        public static Task<Profile> GetUserByID(int profileID)
        {
            throw new NotImplementedException();
        }

        public static Task<string> DeleteAdmin(int profileID, int adminID)
        {
            throw new NotImplementedException();
        }

        public static Task<string> MarkAdminActive(int profileID, bool isActive, int adminID)
        {
            throw new NotImplementedException();
        }

        public static Task<string> AddEditAdmin(User user, string adminName)
        {
            throw new NotImplementedException();
        }

        public static Task<string> UpdateUserProfile(User user, string adminName)
        {
            throw new NotImplementedException();
        }
    }
}
