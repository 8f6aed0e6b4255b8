/*
 * Handles administrator sign-in and password changes. Each method does its database work
 * synchronously and returns an already completed Task. A successful sign-in also stamps lastLogin
 * and writes a LogTimeline row with the request's IP address and machine signature.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    public static class Login
    {
        /// <summary>Administrator sign-in: an active administrator (role 1) with this username and encrypted password, else node.profileID 0.</summary>
        public static Task<SessionObject> LoginMethod(LoginRequestModel request)
        {
            // username is compared exactly, without the NOCASE used for e-mails in UserFacade. The
            // EXISTS requires a UserRole row with roleID 1.
            User user = Db.One<User>(
                "SELECT p.* FROM Profile p WHERE p.username = @p0 AND p.password = @p1 AND p.isActive = 1 AND p.isDeleted = 0 " +
                "AND EXISTS (SELECT 1 FROM UserRole r WHERE r.profileID = p.profileID AND r.roleID = 1)", request.username, request.password);
            if (user.profileID > 0)
            {
                Db.Execute("UPDATE Profile SET lastLogin = CURRENT_TIMESTAMP WHERE profileID = @p0", user.profileID);
                Db.Execute("INSERT INTO LogTimeline (profileID, name, description, IPAddress, machineSignature) VALUES (@p0, 'Login', 'Signed in', @p1, @p2)",
                    user.profileID, request.IPAddress, request.machineSignature);
            }
            // The session is returned even when sign-in fails; callers tell the two cases apart by
            // node.profileID.
            return Task.FromResult(new SessionObject { node = user });
        }

        public static Task<int> ChangePassword(ChangePasswordModel model)
        {
            // Sets the password without comparing the old one; the result is the count of changed
            // rows.
            return Task.FromResult(Db.Execute("UPDATE Profile SET password = @p1, dateModified = CURRENT_TIMESTAMP WHERE profileID = @p0", model.profileID, model.password));
        }

        public static Task<int> RecoverPassword(int profileID, string encryptedPassword)
        {
            // Deleted profiles are skipped, so the result is 0 for them, just as for an unknown
            // id.
            return Task.FromResult(Db.Execute("UPDATE Profile SET password = @p1, dateModified = CURRENT_TIMESTAMP WHERE profileID = @p0 AND isDeleted = 0", profileID, encryptedPassword));
        }
    }
}
