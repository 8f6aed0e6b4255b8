/*
 * Reads and writes buyers (Profile rows linked to role 4 in UserRole), along with their addresses
 * and favourite sellers, through parameterised SQL on Db, wrapping each result in a completed
 * task. The Columns list leaves out password, so the grid and detail reads never return it;
 * GetUserObjectByID instead selects every Profile column. Writes return "1" or "0" by affected
 * rows and log through Timeline. AddEditBuyer also appends an address row when the submitted
 * address differs from the newest stored one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    /// <summary>Buyers: Profile rows with role 4.</summary>
    public static class Buyer
    {
        /// <summary>
        /// Appended with AND to the list, delete and activate statements, so profiles of other
        /// roles match no row.
        /// </summary>
        const string IsBuyer = "profileID IN (SELECT profileID FROM UserRole WHERE roleID = 4)";
        /// <summary>
        /// Shared by GetAllBuyers and GetUserByID. fullName trims the joined names, so first name
        /// "Ann" with no last name gives "Ann", and two nulls give "".
        /// </summary>
        const string Columns = "profileID, username, email, firstName, lastName, TRIM(COALESCE(firstName, '') || ' ' || COALESCE(lastName, '')) AS fullName, " +
            "DOB, phoneNumber, profilePhoto, description, titleID, genderID, maritalStatusID, countryID, cityID, isSeller, isActive";

        public static Task<List<Profile>> GetAllBuyers(BuyerSearchModel search)
        {
            // A null filter becomes "" and is trimmed, and "" lists every buyer. Any other text
            // becomes @p1 "%text%", which matches anywhere in username, names, e-mail or phone.
            string text = (search.SearchedFilterText ?? "").Trim();
            // COUNT(*) OVER () gives each row the count of all matching buyers, whatever rows the
            // appended tail keeps.
            return Task.FromResult(Db.List<Profile>(
                "SELECT " + Columns + ", COUNT(*) OVER () AS TotalRecords FROM Profile " +
                "WHERE isDeleted = 0 AND " + IsBuyer + " AND (@p0 = '' OR username LIKE @p1 OR firstName LIKE @p1 OR lastName LIKE @p1 OR email LIKE @p1 OR phoneNumber LIKE @p1) " +
                SortPage.Tail(search, "name=fullName", "email", "firstName", "lastName", "username"),
                text, "%" + text + "%"));
        }

        /// <summary>The profile (without its password) and its addresses, newest first.</summary>
        public static Task<Profile> GetUserByID(int profileID)
        {
            Profile profile = Db.One<Profile>("SELECT " + Columns + " FROM Profile WHERE profileID = @p0", profileID);
            // Replaces the empty default list, skipping deleted addresses and putting the highest
            // addressID first.
            profile.addressList = Db.List<UserAddress>("SELECT * FROM UserAddress WHERE profileID = @p0 AND isDeleted = 0 ORDER BY addressID DESC", profileID);
            return Task.FromResult(profile);
        }

        /// <summary>The session object of a buyer: the profile with its current address.</summary>
        public static Task<Client> GetUserObjectByID(int profileID)
        {
            // The LEFT JOIN picks the undeleted address with the highest addressID. A buyer with
            // no address is still returned, with address and addressTypeID null. p.* brings every
            // Profile column, including password.
            return Task.FromResult(Db.One<Client>(
                "SELECT p.*, a.address, a.addressTypeID FROM Profile p " +
                "LEFT JOIN UserAddress a ON a.addressID = (SELECT MAX(addressID) FROM UserAddress WHERE profileID = p.profileID AND isDeleted = 0) " +
                "WHERE p.profileID = @p0", profileID));
        }

        public static Task<string> DeleteBuyer(int profileID, int adminID)
        {
            // The isDeleted = 0 guard means a second call returns "0" without a log entry.
            int rows = Db.Execute("UPDATE Profile SET isDeleted = 1, modifiedBy = @p1, dateModified = CURRENT_TIMESTAMP WHERE profileID = @p0 AND isDeleted = 0 AND " + IsBuyer, profileID, adminID);
            if (rows > 0)
                Timeline.Log(adminID, "Buyer", "Deleted buyer #" + profileID);
            return Task.FromResult(rows > 0 ? "1" : "0");
        }

        public static Task<string> MarkBuyerActive(int profileID, bool isActive, int adminID)
        {
            // Only ID and role are checked, so soft-deleted buyers are matched too.
            int rows = Db.Execute("UPDATE Profile SET isActive = @p1, modifiedBy = @p2, dateModified = CURRENT_TIMESTAMP WHERE profileID = @p0 AND " + IsBuyer, profileID, isActive, adminID);
            if (rows > 0)
                Timeline.Log(adminID, "Buyer", (isActive ? "Activated" : "Deactivated") + " buyer #" + profileID);
            return Task.FromResult(rows > 0 ? "1" : "0");
        }

        /// <summary>The sellers a buyer keeps as favourites, with their display titles.</summary>
        public static Task<List<Entity.UserFavourites>> GetBuyerFavourite(int profileID)
        {
            // The LEFT JOINs keep favourites whose seller has no Seller row; displayTitle then
            // falls back to the profile username, and to null if neither exists. Deleted
            // favourites are skipped, and the newest come first.
            return Task.FromResult(Db.List<Entity.UserFavourites>(
                "SELECT f.userFavouriteID, f.buyerID, f.sellerID, f.dateCreated, COALESCE(s.displayTitle, p.username) AS displayTitle FROM UserFavourites f " +
                "LEFT JOIN Seller s ON s.profileID = f.sellerID LEFT JOIN Profile p ON p.profileID = f.sellerID " +
                "WHERE f.buyerID = @p0 AND f.isDeleted = 0 ORDER BY f.dateCreated DESC", profileID));
        }

        /// <summary>Inserts (profileID 0, with role 4) or updates a buyer; on edit the password is kept (the caller encrypts it only for new buyers); a changed address becomes a new address row.</summary>
        public static Task<string> AddEditBuyer(User user, string adminName)
        {
            int rows;
            // A profileID of 0 inserts a buyer with role 4; any other value updates that profile.
            if (user.profileID == 0)
            {
                // isSeller is fixed to 0, and modifiedBy fills both createdBy and modifiedBy. The
                // returned ID is written back into user.profileID for the role and address inserts
                // that follow.
                user.profileID = Db.Insert(
                    "INSERT INTO Profile (username, password, email, firstName, lastName, phoneNumber, profilePhoto, titleID, countryID, isSeller, isActive, createdBy, modifiedBy, " +
                    "genderID, maritalStatusID, cityID) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, 0, @p9, @p10, @p10, @p11, @p12, @p13)",
                    user.username, user.password, user.email, user.firstName, user.lastName, user.phoneNumber, user.profilePhoto, user.titleID, user.countryID, user.isActive, user.modifiedBy,
                    user.genderID, user.maritalStatusID, user.cityID);
                // For a new buyer, this role insert's row count decides the returned result.
                rows = Db.Execute("INSERT INTO UserRole (profileID, roleID) VALUES (@p0, 4)", user.profileID);
                // Falls back to the e-mail when username is null.
                Timeline.Log(user.modifiedBy, "Buyer", adminName + " added buyer " + (user.username ?? user.email));
            }
            else
            {
                // Parameters are positional, so @p9 is modifiedBy and @p10 to @p12 are gender,
                // marital status and city, in argument order. A null value keeps the stored column
                // through COALESCE, an empty photo keeps the old one through NULLIF, and password
                // is not in the SET list.
                rows = Db.Execute(
                    "UPDATE Profile SET username = COALESCE(@p1, username), email = COALESCE(@p2, email), firstName = COALESCE(@p3, firstName), lastName = COALESCE(@p4, lastName), " +
                    "phoneNumber = COALESCE(@p5, phoneNumber), profilePhoto = COALESCE(NULLIF(@p6, ''), profilePhoto), titleID = COALESCE(@p7, titleID), countryID = COALESCE(@p8, countryID), " +
                    "genderID = COALESCE(@p10, genderID), maritalStatusID = COALESCE(@p11, maritalStatusID), cityID = COALESCE(@p12, cityID), " +
                    "modifiedBy = @p9, dateModified = CURRENT_TIMESTAMP WHERE profileID = @p0",
                    user.profileID, user.username, user.email, user.firstName, user.lastName, user.phoneNumber, user.profilePhoto, user.titleID, user.countryID, user.modifiedBy,
                    user.genderID, user.maritalStatusID, user.cityID);
                if (rows > 0)
                    Timeline.Log(user.modifiedBy, "Buyer", adminName + " edited buyer " + (user.username ?? "#" + user.profileID));
            }
            // Runs only after a successful write with a non-empty address. NOT EXISTS skips the
            // insert when the newest undeleted address has the same text and city, and IS also
            // matches two null cities. For example, a stored "12 Main St" in city 3 with the same
            // input inserts nothing, while city 4 adds a row. A changed addressTypeID alone adds
            // no row.
            if (rows > 0 && !string.IsNullOrEmpty(user.address))
                Db.Execute("INSERT INTO UserAddress (profileID, addressTypeID, address, cityID, countryID) SELECT @p0, @p1, @p2, @p3, @p4 WHERE NOT EXISTS " +
                    "(SELECT 1 FROM UserAddress WHERE addressID = (SELECT MAX(addressID) FROM UserAddress WHERE profileID = @p0 AND isDeleted = 0) AND address = @p2 AND cityID IS @p3)",
                    user.profileID, user.addressTypeID, user.address, user.cityID, user.countryID);
            return Task.FromResult(rows > 0 ? "1" : "0");
        }
    }
}
