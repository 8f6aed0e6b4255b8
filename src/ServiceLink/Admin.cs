/*
 * Lists, loads, soft-deletes, toggles and saves administrators (Profile rows linked to role 1 in
 * UserRole) by running parameterised SQL through Db and wrapping each result in a completed task.
 * Each write returns "1" when a row changed and "0" otherwise. Delete, activate and edit add a
 * Timeline entry only when a row changed. The IsAdmin fragment is appended to the list, delete and
 * activate statements, so those statements leave profiles of other roles untouched.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    /// <summary>Administrators: Profile rows with role 1.</summary>
    public static class Admin
    {
        /// <summary>
        /// Subquery on UserRole, appended with AND, so an ID belonging to another role matches no
        /// row.
        /// </summary>
        const string IsAdmin = "profileID IN (SELECT profileID FROM UserRole WHERE roleID = 1)";

        public static Task<List<Profile>> GetAllAdmin(AdminSearchModel search)
        {
            // A null filter becomes "" and surrounding spaces are trimmed. For example, "  ali "
            // gives @p0 "ali" and @p1 "%ali%", while an empty @p0 makes the filter clause true for
            // every row.
            string text = (search.SearchedFilterText ?? "").Trim();
            // COUNT(*) OVER () counts every row that passes the WHERE clause, so each row carries
            // the full total whatever rows the appended tail keeps. fullName trims the joined
            // names, so a missing last name leaves no trailing space.
            return Task.FromResult(Db.List<Profile>(
                "SELECT p.profileID, p.username, p.email, p.firstName, p.lastName, TRIM(COALESCE(p.firstName, '') || ' ' || COALESCE(p.lastName, '')) AS fullName, " +
                "p.phoneNumber, p.profilePhoto, p.isActive, COUNT(*) OVER () AS TotalRecords FROM Profile p " +
                "WHERE p.isDeleted = 0 AND " + IsAdmin + " AND (@p0 = '' OR p.username LIKE @p1 OR p.firstName LIKE @p1 OR p.lastName LIKE @p1 OR p.email LIKE @p1) " +
                SortPage.Tail(search, "username=p.username", "firstName=p.firstName", "lastName=p.lastName", "email=p.email"),
                text, "%" + text + "%"));
        }

        /// <summary>The administrator with the stored (encrypted) password, for the edit dialog.</summary>
        public static Task<Profile> GetUserByID(int profileID)
        {
            // Filters on profileID only, without the isDeleted or role checks of GetAllAdmin.
            return Task.FromResult(Db.One<Profile>(
                "SELECT *, TRIM(COALESCE(firstName, '') || ' ' || COALESCE(lastName, '')) AS fullName FROM Profile WHERE profileID = @p0", profileID));
        }

        public static Task<string> DeleteAdmin(int profileID, int adminID)
        {
            // The isDeleted = 0 guard makes a repeat call change no row, so that call returns "0"
            // and logs nothing.
            int rows = Db.Execute("UPDATE Profile SET isDeleted = 1, modifiedBy = @p1, dateModified = CURRENT_TIMESTAMP WHERE profileID = @p0 AND isDeleted = 0 AND " + IsAdmin, profileID, adminID);
            if (rows > 0)
                Timeline.Log(adminID, "Admin", "Deleted administrator #" + profileID);
            return Task.FromResult(rows > 0 ? "1" : "0");
        }

        public static Task<string> MarkAdminActive(int profileID, bool isActive, int adminID)
        {
            // Only ID and role are checked, so a soft-deleted administrator is matched as well.
            int rows = Db.Execute("UPDATE Profile SET isActive = @p1, modifiedBy = @p2, dateModified = CURRENT_TIMESTAMP WHERE profileID = @p0 AND " + IsAdmin, profileID, isActive, adminID);
            if (rows > 0)
                Timeline.Log(adminID, "Admin", (isActive ? "Activated" : "Deactivated") + " administrator #" + profileID);
            return Task.FromResult(rows > 0 ? "1" : "0");
        }

        /// <summary>Inserts (profileID 0, with role 1) or updates an administrator; a null password keeps the stored one.</summary>
        public static Task<string> AddEditAdmin(User user, string adminName)
        {
            int rows;
            // A profileID of 0 selects the insert; any other value updates that row.
            if (user.profileID == 0)
            {
                // The ID from Db.Insert is written back into user.profileID, so the role row below
                // and the caller's object both see it. isSeller is fixed to 0, and the editor
                // fills both createdBy and modifiedBy.
                user.profileID = Db.Insert(
                    "INSERT INTO Profile (username, password, email, firstName, lastName, phoneNumber, profilePhoto, titleID, countryID, isSeller, isActive, createdBy, modifiedBy) " +
                    "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, 0, @p9, @p10, @p10)",
                    user.username, user.password, user.email, user.firstName, user.lastName, user.phoneNumber, user.profilePhoto, user.titleID, user.countryID, user.isActive, user.modifiedBy);
                // For a new administrator, this role insert's row count decides between "1" and
                // "0".
                rows = Db.Execute("INSERT INTO UserRole (profileID, roleID) VALUES (@p0, 1)", user.profileID);
                // Logged without checking rows, unlike the edit branch.
                Timeline.Log(user.modifiedBy, "Admin", adminName + " added administrator " + user.username);
            }
            else
            {
                // COALESCE keeps each stored column when its value is null, so a null password
                // leaves the stored one. NULLIF also turns an empty profilePhoto into null, so ""
                // keeps the old photo. The WHERE clause matches on profileID alone.
                rows = Db.Execute(
                    "UPDATE Profile SET username = COALESCE(@p1, username), password = COALESCE(@p2, password), email = COALESCE(@p3, email), " +
                    "firstName = COALESCE(@p4, firstName), lastName = COALESCE(@p5, lastName), phoneNumber = COALESCE(@p6, phoneNumber), " +
                    "profilePhoto = COALESCE(NULLIF(@p7, ''), profilePhoto), titleID = COALESCE(@p8, titleID), countryID = COALESCE(@p9, countryID), " +
                    "modifiedBy = @p10, dateModified = CURRENT_TIMESTAMP WHERE profileID = @p0",
                    user.profileID, user.username, user.password, user.email, user.firstName, user.lastName, user.phoneNumber, user.profilePhoto, user.titleID, user.countryID, user.modifiedBy);
                // Because + binds tighter than ??, a null username logs the ID instead; for
                // example, profile 7 logs "edited administrator #7".
                if (rows > 0)
                    Timeline.Log(user.modifiedBy, "Admin", adminName + " edited administrator " + (user.username ?? "#" + user.profileID));
            }
            return Task.FromResult(rows > 0 ? "1" : "0");
        }

        /// <summary>The signed-in administrator's own profile (names, e-mail, phone, photo); the password is not touched.</summary>
        public static Task<string> UpdateUserProfile(User user, string adminName)
        {
            // A non-positive profileID falls back to modifiedBy; for example, profileID 0 with
            // modifiedBy 12 updates profile 12.
            int profileID = user.profileID > 0 ? user.profileID : user.modifiedBy;
            // Follows the same COALESCE and NULLIF rules as AddEditAdmin's edit, without the
            // password, title or country columns.
            int rows = Db.Execute(
                "UPDATE Profile SET username = COALESCE(@p1, username), email = COALESCE(@p2, email), firstName = COALESCE(@p3, firstName), lastName = COALESCE(@p4, lastName), " +
                "phoneNumber = COALESCE(@p5, phoneNumber), profilePhoto = COALESCE(NULLIF(@p6, ''), profilePhoto), modifiedBy = @p7, dateModified = CURRENT_TIMESTAMP WHERE profileID = @p0",
                profileID, user.username, user.email, user.firstName, user.lastName, user.phoneNumber, user.profilePhoto, user.modifiedBy);
            if (rows > 0)
                Timeline.Log(user.modifiedBy, "Profile", adminName + " updated the profile");
            return Task.FromResult(rows > 0 ? "1" : "0");
        }
    }
}
