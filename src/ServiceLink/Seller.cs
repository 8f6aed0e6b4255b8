/*
 * Backs both the admin seller screens and the public seller pages, building its queries from
 * shared SQL fragments. Columns and From join Seller, Profile and RegistrationStatus and add an
 * average rating. PublicFilter limits public lists to live sellers that match optional filters
 * bound to @p0–@p5, and MealSelect lists meals with their first picture. The admin writes log to
 * Timeline and return "1" or "0". AddEditSeller writes the profile, seller row, status history and
 * address in a fixed order, and the public lists get their active meals through WithMeals.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    /// <summary>Sellers are keyed by profileID everywhere (the admin grid's row id is the profileID).</summary>
    public static class Seller
    {
        /// <summary>
        /// avgRating averages only ratings above 0 on undeleted orders, so ratings 4, 5 and 0 give
        /// 4.5. A seller with no rated orders gets NULL. The trailing space lets From follow
        /// directly, and PopularOrder sorts by this alias.
        /// </summary>
        internal const string Columns =
            "s.sellerID, s.profileID, s.displayTitle, s.description, s.FolderID, s.logo, s.banner, s.cnicFront, s.cnicBack, s.registrationStatusID, " +
            "rs.name AS registrationStatus, s.deliveryRange, s.offerDelivery, s.deliveryTime, s.FoodCategory, s.bankName, s.accountTitle, s.accountNumber, " +
            "s.isActive, s.modifiedBy, s.dateCreated, p.username, p.firstName, p.lastName, p.email, p.phoneNumber, p.profilePhoto, p.isSeller, " +
            "(SELECT AVG(o.rating) FROM Orders o WHERE o.sellerProfileID = s.profileID AND o.rating > 0 AND o.isDeleted = 0) AS avgRating ";
        /// <summary>
        /// Profile is an inner join, so a Seller row without its profile never appears.
        /// RegistrationStatus is a left join, which leaves registrationStatus null for an unknown
        /// status id.
        /// </summary>
        internal const string From =
            "FROM Seller s JOIN Profile p ON p.profileID = s.profileID LEFT JOIN RegistrationStatus rs ON rs.registrationStatusID = s.registrationStatusID ";

        /// <summary>The country of profile p: its own, else that of its newest address (sellers give it with their address).</summary>
        internal const string CountryOf =
            "COALESCE(p.countryID, (SELECT ua.countryID FROM UserAddress ua WHERE ua.profileID = p.profileID AND ua.isDeleted = 0 ORDER BY ua.addressID DESC LIMIT 1))";

        /// <summary>The profile ids of the sellers the administrator has not switched off; the public meal, deal and package lists keep to them.</summary>
        internal const string ActiveProfileIDs = "(SELECT profileID FROM Seller WHERE isActive = 1 AND isDeleted = 0)";

        /// <summary>Public seller searches: @p0 country (0 any), @p1 category (0 any), @p2 seller text, @p3 address, @p4 meal title, @p5 delivery time ('' any).</summary>
        internal const string PublicFilter =
            "s.isDeleted = 0 AND s.isActive = 1 AND p.isDeleted = 0 AND p.isActive = 1 AND (@p0 = 0 OR IFNULL(" + CountryOf + ", @p0) = @p0) " +
            "AND (@p1 = 0 OR instr(',' || REPLACE(s.FoodCategory, ' ', '') || ',', ',' || @p1 || ',') > 0 OR EXISTS (SELECT 1 FROM Meal m WHERE m.profileID = s.profileID " +
            "AND m.isDeleted = 0 AND m.isActive = 1 AND instr(',' || REPLACE(m.category, ' ', '') || ',', ',' || @p1 || ',') > 0)) " +
            "AND (@p2 = '' OR s.displayTitle LIKE '%' || @p2 || '%' OR s.description LIKE '%' || @p2 || '%' OR p.firstName LIKE '%' || @p2 || '%' " +
            "OR p.lastName LIKE '%' || @p2 || '%' OR p.username LIKE '%' || @p2 || '%') " +
            "AND (@p3 = '' OR EXISTS (SELECT 1 FROM UserAddress a LEFT JOIN City ci ON ci.cityID = a.cityID WHERE a.profileID = s.profileID AND a.isDeleted = 0 " +
            "AND (a.address LIKE '%' || @p3 || '%' OR ci.name LIKE '%' || @p3 || '%'))) " +
            "AND (@p4 = '' OR EXISTS (SELECT 1 FROM Meal m WHERE m.profileID = s.profileID AND m.isDeleted = 0 AND m.isActive = 1 AND m.title LIKE '%' || @p4 || '%')) " +
            "AND (@p5 = '' OR EXISTS (SELECT 1 FROM Meal m WHERE m.profileID = s.profileID AND m.isDeleted = 0 AND m.isActive = 1 AND m.deliveryTime <= CAST(@p5 AS INTEGER))) ";
        /// <summary>
        /// Ranks sellers by their count of undeleted orders with orderStatusID above 0, then by
        /// avgRating, whose NULLs sort last under DESC, then by sellerID so ties keep a fixed
        /// order. It must follow a select that includes Columns.
        /// </summary>
        internal const string PopularOrder =
            "ORDER BY (SELECT COUNT(*) FROM Orders o WHERE o.sellerProfileID = s.profileID AND o.isDeleted = 0 AND o.orderStatusID > 0) DESC, avgRating DESC, s.sellerID LIMIT 10";
        /// <summary>
        /// The picture is the undeleted Gallery row with the lowest galleryID. The left join keeps
        /// meals whose seller row is missing, with FolderID and displayTitle null. Callers append
        /// the WHERE clause.
        /// </summary>
        const string MealSelect =
            "SELECT m.mealID, m.profileID, m.title, m.description, m.price, m.category, m.subCategoryID, m.mealTypeID, m.deliveryTime, m.isActive, m.isFeature, m.isSpeciality, " +
            "s.FolderID, s.displayTitle, (SELECT g.filename FROM Gallery g WHERE g.mealID = m.mealID AND g.isDeleted = 0 ORDER BY g.galleryID LIMIT 1) AS image " +
            "FROM Meal m LEFT JOIN Seller s ON s.profileID = m.profileID ";

        public static Task<List<Entity.Seller>> GetAllSellers(SellerSearchModel search)
        {
            // COUNT(*) OVER () is computed before any LIMIT, so every row carries the total number
            // of matches. @p0 is the registration status, with 0 meaning any, and @p1 is the
            // search text. A null search text is turned into '', because a NULL would make every
            // LIKE test NULL and return no rows. SortPage.Tail receives the search and the
            // name=column pairs and supplies the end of the statement.
            return Task.FromResult(Db.List<Entity.Seller>("SELECT " + Columns + ", COUNT(*) OVER () AS TotalRecords " + From +
                "WHERE s.isDeleted = 0 AND (@p0 = 0 OR s.registrationStatusID = @p0) AND (@p1 = '' OR p.email LIKE '%' || @p1 || '%' OR p.firstName LIKE '%' || @p1 || '%' " +
                "OR p.lastName LIKE '%' || @p1 || '%' OR p.username LIKE '%' || @p1 || '%' OR s.displayTitle LIKE '%' || @p1 || '%' OR p.phoneNumber LIKE '%' || @p1 || '%')" +
                SortPage.Tail(search, "name=p.firstName", "email=p.email", "firstName=p.firstName", "lastName=p.lastName", "registrationStatus=rs.name", "displayTitle=s.displayTitle"),
                search.RegistrationStatus, search.SearchedFilterText ?? ""));
        }

        /// <summary>The seller of a profile with its profile and current address.</summary>
        public static Task<Entity.Seller> GetSellerByID(int id)
        {
            // All three reads key on the profileID; the address is the newest undeleted one by
            // addressID.
            var seller = Db.One<Entity.Seller>("SELECT " + Columns + From + "WHERE s.profileID = @p0", id);
            seller.profile = Db.One<Client>("SELECT profileID, username, password, firstName, lastName, email, phoneNumber, profilePhoto, description, DOB, " +
                "titleID, genderID, maritalStatusID, countryID, cityID, isSeller, isActive FROM Profile WHERE profileID = @p0", id);
            seller.address = Db.One<UserAddress>("SELECT addressID, profileID, address, addressTypeID, cityID, countryID, dateCreated FROM UserAddress " +
                "WHERE profileID = @p0 AND isDeleted = 0 ORDER BY addressID DESC LIMIT 1", id);
            return Task.FromResult(seller);
        }

        /// <summary>Admin create (profileID 0: profile, seller role, seller row) or edit (empty fields keep their value); a changed status goes to the history, a changed address becomes a new address row.</summary>
        public static Task<string> AddEditSeller(Entity.Seller seller, string adminName)
        {
            // A null profile becomes an empty Client, so every profile field reads as unset and
            // the edit path keeps the stored values.
            var p = seller.profile ?? new Client();
            // DOB wins when set. Otherwise a positive DOBTicks is turned into a DateTime from
            // ticks. Either way the date is stored as 'yyyy-MM-dd HH:mm:ss'.
            DateTime? dob = p.DOB ?? (p.DOBTicks > 0 ? new DateTime((long)p.DOBTicks) : (DateTime?)null);
            bool isNew = seller.profileID == 0;
            var a = seller.address;
            // Country and city come from the profile first, then from the address, so an address
            // alone still supplies them.
            int? countryID = p.countryID ?? a?.countryID, cityID = p.cityID ?? a?.cityID;
            if (isNew)
            {
                // A new profile is always a seller (isSeller 1), created by modifiedBy, and gets a
                // UserRole row with roleID 3. Its new profileID is written back into seller for
                // the steps below. p.password is used only here; the edit path has no password
                // column.
                seller.profileID = Db.Insert("INSERT INTO Profile (username, email, password, firstName, lastName, titleID, genderID, maritalStatusID, DOB, phoneNumber, " +
                    "profilePhoto, countryID, cityID, isSeller, createdBy, description) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, 1, @p13, @p14)",
                    p.username, p.email, p.password, p.firstName, p.lastName, p.titleID, p.genderID, p.maritalStatusID, dob?.ToString("yyyy-MM-dd HH:mm:ss"),
                    p.phoneNumber, p.profilePhoto, countryID, cityID, seller.modifiedBy, p.description);
                Db.Execute("INSERT INTO UserRole (profileID, roleID) VALUES (@p0, 3)", seller.profileID);
            }
            else
                Db.Execute("UPDATE Profile SET username = COALESCE(@p1, username), email = COALESCE(@p2, email), firstName = COALESCE(@p3, firstName), " +
                    "lastName = COALESCE(@p4, lastName), titleID = COALESCE(@p5, titleID), genderID = COALESCE(@p6, genderID), maritalStatusID = COALESCE(@p7, maritalStatusID), " +
                    "DOB = COALESCE(@p8, DOB), phoneNumber = COALESCE(@p9, phoneNumber), profilePhoto = COALESCE(@p10, profilePhoto), countryID = COALESCE(@p11, countryID), " +
                    "cityID = COALESCE(@p12, cityID), description = COALESCE(@p14, description), isSeller = 1, modifiedBy = @p13, dateModified = CURRENT_TIMESTAMP WHERE profileID = @p0",
                    seller.profileID, p.username, p.email, p.firstName, p.lastName, p.titleID, p.genderID, p.maritalStatusID, dob?.ToString("yyyy-MM-dd HH:mm:ss"),
                    p.phoneNumber, p.profilePhoto, countryID, cityID, seller.modifiedBy, p.description);

            // The previous status is read before the upsert so that a change can be detected.
            // status takes the given id if it is positive, else the stored one if positive, else
            // 2. Example: a seller sent with 0 and no positive stored status gets 2, which differs
            // from the old value, so a history row is written. An edit sent with 0 over a stored 3
            // keeps 3 and writes no history row.
            int oldStatus = Db.Scalar<int>("SELECT registrationStatusID FROM Seller WHERE profileID = @p0", seller.profileID);
            int status = seller.registrationStatusID > 0 ? seller.registrationStatusID : oldStatus > 0 ? oldStatus : 2;
            // ON CONFLICT(profileID) turns the insert into an update for an existing seller. Most
            // columns keep the stored value when the new one is null. FolderID is reversed: it
            // keeps the stored folder and takes the new GUID only when none exists.
            // registrationStatusID always takes the computed status, and a deliveryTime of 0 keeps
            // the stored time. offerDelivery becomes true whenever any delivery range, new or
            // stored, is non-empty.
            Db.Execute("INSERT INTO Seller (profileID, displayTitle, description, FolderID, logo, banner, registrationStatusID, deliveryRange, offerDelivery, deliveryTime, " +
                "FoodCategory, modifiedBy, bankName, accountTitle, accountNumber) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14) ON CONFLICT(profileID) DO UPDATE SET " +
                "displayTitle = COALESCE(excluded.displayTitle, displayTitle), description = COALESCE(excluded.description, description), " +
                "FolderID = COALESCE(FolderID, excluded.FolderID), logo = COALESCE(excluded.logo, logo), banner = COALESCE(excluded.banner, banner), " +
                "registrationStatusID = excluded.registrationStatusID, deliveryRange = COALESCE(excluded.deliveryRange, deliveryRange), " +
                "offerDelivery = excluded.offerDelivery OR COALESCE(excluded.deliveryRange, deliveryRange, '') <> '', " +
                "deliveryTime = COALESCE(NULLIF(excluded.deliveryTime, 0), deliveryTime), FoodCategory = COALESCE(excluded.FoodCategory, FoodCategory), modifiedBy = excluded.modifiedBy, " +
                "bankName = COALESCE(excluded.bankName, bankName), accountTitle = COALESCE(excluded.accountTitle, accountTitle), accountNumber = COALESCE(excluded.accountNumber, accountNumber)",
                seller.profileID, seller.displayTitle, seller.description, seller.FolderID ?? Guid.NewGuid().ToString(), seller.logo, seller.banner, status,
                seller.deliveryRange, seller.offerDelivery || !string.IsNullOrEmpty(seller.deliveryRange), seller.deliveryTime, seller.FoodCategory, seller.modifiedBy,
                seller.bankName, seller.accountTitle, seller.accountNumber);
            // sellerID is read back after the upsert because the history row needs it and a new
            // row's id is only known now.
            seller.sellerID = Db.Scalar<int>("SELECT sellerID FROM Seller WHERE profileID = @p0", seller.profileID);
            if (status != oldStatus)
                Db.Execute("INSERT INTO RegistrationHistory (profileID, sellerID, registrationStatusID, changedBy) VALUES (@p0, @p1, @p2, @p3)",
                    seller.profileID, seller.sellerID, status, seller.modifiedBy);

            // A new address row is added only when the text is non-empty and differs from the
            // newest undeleted address in text or city. cityID IS @p3 also treats two NULL cities
            // as equal, so saving the same address twice adds only one row.
            if (a != null && !string.IsNullOrEmpty(a.address))
                Db.Execute("INSERT INTO UserAddress (profileID, addressTypeID, address, cityID, countryID) SELECT @p0, @p1, @p2, @p3, @p4 WHERE NOT EXISTS " +
                    "(SELECT 1 FROM UserAddress WHERE addressID = (SELECT MAX(addressID) FROM UserAddress WHERE profileID = @p0 AND isDeleted = 0) AND address = @p2 AND cityID IS @p3)",
                    seller.profileID, a.addressTypeID, a.address, a.cityID, a.countryID);

            // The log entry is the admin name plus displayTitle, or the profile e-mail when there
            // is no title. The method returns "1" on every path.
            Timeline.Log(seller.modifiedBy, isNew ? "Seller added" : "Seller edited", adminName + ": " + (seller.displayTitle ?? p.email));
            return Task.FromResult("1");
        }

        public static Task<string> DeleteSeller(int profileID, int adminID)
        {
            // Both statements soft-delete only rows not yet deleted, so a second delete changes
            // nothing, logs nothing and returns "0".
            int rows = Db.Execute("UPDATE Seller SET isDeleted = 1, modifiedBy = @p1 WHERE profileID = @p0 AND isDeleted = 0; " +
                "UPDATE Profile SET isDeleted = 1, modifiedBy = @p1 WHERE profileID = @p0 AND isDeleted = 0", profileID, adminID);
            if (rows > 0) Timeline.Log(adminID, "Seller deleted", "Profile " + profileID);
            return Task.FromResult(rows > 0 ? "1" : "0");
        }

        /// <summary>The admin grid passes the row's profileID.</summary>
        public static Task<string> MarkSellerActive(int profileID, bool isActive, int adminID)
        {
            // Deleted sellers are not switched, and the profile row is left as it is.
            int rows = Db.Execute("UPDATE Seller SET isActive = @p1, modifiedBy = @p2 WHERE profileID = @p0 AND isDeleted = 0", profileID, isActive, adminID);
            if (rows > 0) Timeline.Log(adminID, isActive ? "Seller activated" : "Seller deactivated", "Profile " + profileID);
            return Task.FromResult(rows > 0 ? "1" : "0");
        }

        public static Task<string> ChangeRegistrationStatus(int profileID, int adminID, int statusID, int sellerID)
        {
            // Matches the seller by profileID. When it matches, the history row copies profileID
            // and sellerID from the Seller row itself, and it is written even if the status equals
            // the previous one.
            int rows = Db.Execute("UPDATE Seller SET registrationStatusID = @p1, modifiedBy = @p2 WHERE profileID = @p0", profileID, statusID, adminID);
            if (rows > 0)
            {
                Db.Execute("INSERT INTO RegistrationHistory (profileID, sellerID, registrationStatusID, changedBy) SELECT profileID, sellerID, @p1, @p2 FROM Seller WHERE profileID = @p0",
                    profileID, statusID, adminID);
                Timeline.Log(adminID, "Seller registration status changed", "Profile " + profileID + " to status " + statusID);
            }
            return Task.FromResult(rows > 0 ? "1" : "0");
        }

        public static Task<List<ProfileAddress>> GetSellerAddressHistory(int profileID)
        {
            // Deleted addresses are included, newest first. ', ' || NULL is NULL, so an address
            // without a city shows as its text alone. '12 Main St' in Springfield becomes '12 Main
            // St, Springfield'.
            return Task.FromResult(Db.List<ProfileAddress>(
                "SELECT a.addressID, a.address || COALESCE(', ' || ci.name, '') AS address, a.dateCreated FROM UserAddress a LEFT JOIN City ci ON ci.cityID = a.cityID " +
                "WHERE a.profileID = @p0 ORDER BY a.addressID DESC", profileID));
        }

        public static Task<List<RegistrationHistory>> GetSellerRegistrationHistory(int profileID)
        {
            // Newest first by history id; the left join leaves name null for a status id missing
            // from RegistrationStatus.
            return Task.FromResult(Db.List<RegistrationHistory>(
                "SELECT h.statusDate, h.registrationStatusID, rs.name FROM RegistrationHistory h LEFT JOIN RegistrationStatus rs ON rs.registrationStatusID = h.registrationStatusID " +
                "WHERE h.profileID = @p0 ORDER BY h.registrationHistoryID DESC", profileID));
        }

        /// <summary>The Documents rows and the identity-card pictures of the registration, each named by its path under ~/Uploads (as DownloadSellerFile takes it).</summary>
        public static Task<List<Documents>> GetSellerDocuments(int profileID)
        {
            // The identity-card rows get documentID 0, so under documentID DESC they sort after
            // every real document. A null or empty card file name on the Seller row adds no row.
            return Task.FromResult(Db.List<Documents>("SELECT documentID, profileID, fileName, dateCreated FROM Documents WHERE profileID = @p0 " +
                "UNION ALL SELECT 0, profileID, 'CNICFrontPic/' || cnicFront, dateCreated FROM Seller WHERE profileID = @p0 AND COALESCE(cnicFront, '') <> '' " +
                "UNION ALL SELECT 0, profileID, 'CNICBackPic/' || cnicBack, dateCreated FROM Seller WHERE profileID = @p0 AND COALESCE(cnicBack, '') <> '' " +
                "ORDER BY documentID DESC, fileName", profileID));
        }

        /// <summary>Sellers with an approved feature request whose dates cover currentDate.</summary>
        public static Task<List<SellerMeals>> GetFeaturedSellers(DateTime currentDate, int countryID)
        {
            // PublicFilter reads @p0–@p5, so all six are passed with only the country set, and the
            // date goes in @p6. date() compares whole days, so a request whose endDate is today
            // still counts.
            return Task.FromResult(WithMeals(Db.List<SellerMeals>("SELECT " + Columns + From + "WHERE " + PublicFilter +
                "AND EXISTS (SELECT 1 FROM FeatureRequest fr WHERE fr.profileID = s.profileID AND fr.statusID = 2 AND date(fr.startDate) <= date(@p6) AND date(fr.endDate) >= date(@p6)) " +
                "ORDER BY s.displayTitle", countryID, 0, "", "", "", "", currentDate.ToString("yyyy-MM-dd HH:mm:ss"))));
        }

        public static Task<List<SellerMeals>> GetLatestSellers(int countryID)
        {
            // Returns the ten newest sellers by dateCreated, with sellerID breaking ties. In
            // PublicFilter, IFNULL around the country lets a seller with no known country pass any
            // country filter.
            return Task.FromResult(WithMeals(Db.List<SellerMeals>("SELECT " + Columns + From + "WHERE " + PublicFilter +
                "ORDER BY s.dateCreated DESC, s.sellerID DESC LIMIT 10", countryID, 0, "", "", "", "")));
        }

        /// <summary>The ten sellers with the most orders, then the best rating.</summary>
        public static Task<List<SellerMeals>> GetPopularSellers(int countryID)
        {
            return Task.FromResult(WithMeals(Db.List<SellerMeals>("SELECT " + Columns + From + "WHERE " + PublicFilter + PopularOrder, countryID, 0, "", "", "", "")));
        }

        public static Task<List<SellerMeals>> SellerSearchByAddress(string address, int countryID)
        {
            // Both search shortcuts leave the other filters as '' or 0, which PublicFilter reads
            // as any.
            return BuyerDashboardSearch(0, "", address, "", countryID);
        }

        public static Task<List<SellerMeals>> SellerSearchByCategory(int categoryID, int countryID)
        {
            return BuyerDashboardSearch(categoryID, "", "", "", countryID);
        }

        public static Task<List<SellerMeals>> BuyerDashboardSearch(int categoryID, string seller, string address, string meal, int countryID)
        {
            // Nulls become '' because PublicFilter compares each text filter with ''; a NULL there
            // would make the whole test NULL and drop every seller. The category test strips
            // spaces and wraps the list in commas. For example, FoodCategory '3, 12' becomes
            // ',3,12,', which contains ',12,' for category 12 but not ',1,' for category 1. A
            // seller's active meal in that category also qualifies.
            return Task.FromResult(WithMeals(Db.List<SellerMeals>("SELECT " + Columns + From + "WHERE " + PublicFilter + "ORDER BY s.displayTitle",
                countryID, categoryID, seller ?? "", address ?? "", meal ?? "", "")));
        }

        public static Task<SellerMeals> GetSellerDetails(int profileID)
        {
            // Only deleted sellers are refused here; an inactive seller still gets its details,
            // with only its active meals.
            var seller = Db.One<SellerMeals>("SELECT " + Columns + From + "WHERE s.profileID = @p0 AND s.isDeleted = 0", profileID);
            seller.meals = Db.List<Entity.Meal>(MealSelect + "WHERE m.profileID = @p0 AND m.isDeleted = 0 AND m.isActive = 1 ORDER BY m.mealID DESC", seller.profileID);
            return Task.FromResult(seller);
        }

        public static Task<string> UpdateLogo(int profileID, string fileName)
        {
            // Returns "1" when a Seller row exists for the profile, else "0"; nothing is logged.
            int rows = Db.Execute("UPDATE Seller SET logo = @p1 WHERE profileID = @p0", profileID, fileName);
            return Task.FromResult(rows > 0 ? "1" : "0");
        }

        public static Task<Profile> GetSellerPersonalInfo(int profileID)
        {
            // fullName treats missing names as '' and trims, so a profile with only a first name
            // has no trailing space. Its undeleted addresses follow, newest first.
            var profile = Db.One<Profile>("SELECT profileID, TRIM(COALESCE(firstName, '') || ' ' || COALESCE(lastName, '')) AS fullName, username, firstName, lastName, email, " +
                "phoneNumber, profilePhoto, description, DOB, titleID, genderID, maritalStatusID, countryID, cityID, isSeller, isActive FROM Profile WHERE profileID = @p0", profileID);
            profile.addressList = Db.List<UserAddress>("SELECT addressID, profileID, address, addressTypeID, cityID, countryID, dateCreated FROM UserAddress " +
                "WHERE profileID = @p0 AND isDeleted = 0 ORDER BY addressID DESC", profile.profileID);
            return Task.FromResult(profile);
        }

        public static Task<Entity.Seller> GetSellerWorkInfo(int profileID)
        {
            return Task.FromResult(Db.One<Entity.Seller>("SELECT " + Columns + From + "WHERE s.profileID = @p0", profileID));
        }

        public static Task<Entity.Seller> GetSellerAccInfo(int profileID)
        {
            // Returns the same row as GetSellerWorkInfo; the bank fields are already part of
            // Columns.
            return GetSellerWorkInfo(profileID);
        }

        public static Task<List<Entity.Meal>> GetSellerDashboardMeals(int profileID)
        {
            // Unlike the public lists, the dashboard includes the seller's inactive meals; only
            // deleted ones are left out.
            return Task.FromResult(Db.List<Entity.Meal>(MealSelect + "WHERE m.profileID = @p0 AND m.isDeleted = 0 ORDER BY m.mealID DESC", profileID));
        }

        public static Task<List<Entity.Deal>> GetSellerDashboardDeals(int profileID)
        {
            // Deals follow the same rule, each with its first undeleted Gallery picture by
            // galleryID.
            return Task.FromResult(Db.List<Entity.Deal>(
                "SELECT d.dealID, d.profileID, d.title, d.description, d.price, d.category, d.deliveryTime, d.isDealOftheDay, d.isActive, s.displayTitle, " +
                "(SELECT g.filename FROM Gallery g WHERE g.dealID = d.dealID AND g.isDeleted = 0 ORDER BY g.galleryID LIMIT 1) AS image " +
                "FROM Deal d LEFT JOIN Seller s ON s.profileID = d.profileID WHERE d.profileID = @p0 AND d.isDeleted = 0 ORDER BY d.dealID DESC", profileID));
        }

        static List<SellerMeals> WithMeals(List<SellerMeals> sellers)
        {
            // Runs one meal query per seller, so a ten-seller list costs eleven queries. Each
            // seller gets only its active, undeleted meals, newest first.
            foreach (var seller in sellers)
                seller.meals = Db.List<Entity.Meal>(MealSelect + "WHERE m.profileID = @p0 AND m.isDeleted = 0 AND m.isActive = 1 ORDER BY m.mealID DESC", seller.profileID);
            return sellers;
        }
    }
}
