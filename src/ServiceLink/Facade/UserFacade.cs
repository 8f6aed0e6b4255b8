/*
 * Reads and writes Profile rows and their side tables for the public site: lookups by id or
 * e-mail, three sign-in checks, insert and partial update, password change, roles, subscription
 * e-mails, coupon checks and contact-us queries. Every e-mail comparison uses COLLATE NOCASE.
 * ORDER BY profileID puts the lowest id first when several profiles share an address. Each insert
 * writes the new id back into the object it was given and returns it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink.Facade
{
    /// <summary>Users of the public site (Profile rows), their roles, subscriptions, coupons and contact-us queries.</summary>
    public class UserFacade
    {
        public User GetUserByID(int profileID, string conn)
        {
            // Unlike the e-mail lookups, this one does not filter isDeleted, so a deleted profile
            // is still found by its id.
            return Db.One<User>("SELECT * FROM Profile WHERE profileID = @p0", profileID);
        }

        public User GetUserByEmail(string email, string conn)
        {
            return Db.One<User>("SELECT * FROM Profile WHERE email = @p0 COLLATE NOCASE AND isDeleted = 0 ORDER BY profileID", email);
        }

        public User CheckGoogleLogin(string email, string conn)
        {
            // A social sign-in matches by e-mail alone, and only for active, undeleted profiles
            // flagged isGoogle. CheckFacebookLogin below works the same way with isFacebook.
            return Db.One<User>("SELECT * FROM Profile WHERE email = @p0 COLLATE NOCASE AND isGoogle = 1 AND isActive = 1 AND isDeleted = 0 ORDER BY profileID", email);
        }

        public User CheckFacebookLogin(string email, string conn)
        {
            return Db.One<User>("SELECT * FROM Profile WHERE email = @p0 COLLATE NOCASE AND isFacebook = 1 AND isActive = 1 AND isDeleted = 0 ORDER BY profileID", email);
        }

        /// <summary>The user with this e-mail and encrypted password; an empty password never matches.</summary>
        public User CheckCustomLogin(string email, string encryptedPassword, string conn)
        {
            // A null encryptedPassword makes both password = @p1 and @p1 <> '' NULL, so a null
            // never matches either.
            return Db.One<User>("SELECT * FROM Profile WHERE email = @p0 COLLATE NOCASE AND password = @p1 AND @p1 <> '' AND isActive = 1 AND isDeleted = 0 ORDER BY profileID", email, encryptedPassword);
        }

        public int InsertUser(User user, string conn)
        {
            user.profileID = Db.Insert(
                "INSERT INTO Profile (username, password, email, firstName, lastName, phoneNumber, titleID, countryID, isSeller, isFacebook, isGoogle, token) " +
                "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11)",
                user.username, user.password, user.email, user.firstName, user.lastName, user.phoneNumber, user.titleID, user.countryID, user.isSeller, user.isFacebook, user.isGoogle, user.token);
            return user.profileID;
        }

        /// <summary>Writes the members that are set (a null keeps the stored value; the social flags are only ever switched on).</summary>
        public int UpdateUser(User user, string conn)
        {
            // Each COALESCE keeps the stored column when its member is null. profilePhoto also
            // keeps it for an empty string, through NULLIF. dateModified comes from
            // CURRENT_TIMESTAMP, which SQLite gives in UTC.
            return Db.Execute(
                "UPDATE Profile SET username = COALESCE(@p1, username), password = COALESCE(@p2, password), email = COALESCE(@p3, email), firstName = COALESCE(@p4, firstName), " +
                "lastName = COALESCE(@p5, lastName), phoneNumber = COALESCE(@p6, phoneNumber), titleID = COALESCE(@p7, titleID), countryID = COALESCE(@p8, countryID), " +
                "isSeller = COALESCE(@p9, isSeller), profilePhoto = COALESCE(NULLIF(@p10, ''), profilePhoto), token = COALESCE(@p11, token), " +
                "isGoogle = (isGoogle OR @p12), isFacebook = (isFacebook OR @p13), dateModified = CURRENT_TIMESTAMP WHERE profileID = @p0",
                user.profileID, user.username, user.password, user.email, user.firstName, user.lastName, user.phoneNumber, user.titleID, user.countryID,
                user.isSeller, user.profilePhoto, user.token, user.isGoogle, user.isFacebook);
        }

        public int InsertUserRole(UserRole role, string conn)
        {
            return Db.Insert("INSERT INTO UserRole (profileID, roleID) VALUES (@p0, @p1)", role.profileID, role.roleID);
        }

        /// <summary>Sets the new password when the old one matches ("" matches a profile without a password).</summary>
        public bool UpdatePassword(int profileID, string oldEncrypted, string newEncrypted, string conn)
        {
            // COALESCE on both sides lets a stored NULL match an old value of '' or null. The
            // result is true only when a row changed, so a wrong old password or an unknown id
            // gives false.
            return Db.Execute("UPDATE Profile SET password = @p2, dateModified = CURRENT_TIMESTAMP WHERE profileID = @p0 AND COALESCE(password, '') = COALESCE(@p1, '')",
                profileID, oldEncrypted, newEncrypted) > 0;
        }

        public int UpdateProfilePic(int profileID, string fileName, string conn)
        {
            return Db.Execute("UPDATE Profile SET profilePhoto = @p1, dateModified = CURRENT_TIMESTAMP WHERE profileID = @p0", profileID, fileName);
        }

        public SubscriptionEmail CheckSubscriptionEmail(string email, string conn)
        {
            return Db.One<SubscriptionEmail>("SELECT SubscriptionID, email FROM SubscriptionEmail WHERE email = @p0 COLLATE NOCASE", email);
        }

        public int InsertSubscriptionEmail(SubscriptionEmail subscription, string conn)
        {
            // The new id is stored in the nullable SubscriptionID and returned through .Value.
            subscription.SubscriptionID = Db.Insert("INSERT INTO SubscriptionEmail (email) VALUES (@p0)", subscription.email);
            return subscription.SubscriptionID.Value;
        }

        /// <summary>The offer given to this user (UserOfferID 0 when none), isExpired once its expiry date has passed.</summary>
        public UserOffer CheckCouponExist(int offerID, int profileID, string conn)
        {
            // isExpired is computed in SQL, and a NULL expiryDate never expires. The comparison
            // with datetime('now', 'localtime') is a text comparison, so it holds when dates are
            // stored as 'YYYY-MM-DD HH:MM:SS'. With several rows, DESC puts the latest expiry
            // first and NULL expiries last.
            return Db.One<UserOffer>(
                "SELECT UserOfferID, OfferID, profileID, expiryDate, (expiryDate IS NOT NULL AND expiryDate < datetime('now', 'localtime')) AS isExpired " +
                "FROM UserOffer WHERE OfferID = @p0 AND profileID = @p1 ORDER BY expiryDate DESC", offerID, profileID);
        }

        public int InsertContactUs(Entity.ContactUs contactUs, string conn)
        {
            // NULLIF turns profileID 0 into NULL, so a query sent without a signed-in profile is
            // stored with no profile.
            contactUs.contactUsID = Db.Insert("INSERT INTO ContactUs (name, email, phone, Address, query, profileID) VALUES (@p0, @p1, @p2, @p3, @p4, NULLIF(@p5, 0))",
                contactUs.name, contactUs.email, contactUs.phone, contactUs.Address, contactUs.query, contactUs.profileID);
            return contactUs.contactUsID;
        }
    }
}
