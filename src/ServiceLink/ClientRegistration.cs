using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    /// <summary>Self-registration of buyers and the steps of the seller registration wizard.</summary>
    public static class ClientRegistration
    {
        public static Task<bool> CheckEmailIfExists(string email)
        {
            return Task.FromResult(Db.Scalar<long>("SELECT COUNT(*) FROM Profile WHERE email = @p0 COLLATE NOCASE AND isDeleted = 0", email) > 0);
        }

        /// <summary>Writes the personal fields that were posted (null keeps the stored value) and sets isActive and, for sellers, isSeller.</summary>
        static int SaveProfile(int profileID, Client c, bool? isSeller)
        {
            return Db.Execute(
                "UPDATE Profile SET username = COALESCE(@p1, username), firstName = COALESCE(@p2, firstName), lastName = COALESCE(@p3, lastName), email = COALESCE(@p4, email), " +
                "phoneNumber = COALESCE(@p5, phoneNumber), profilePhoto = COALESCE(NULLIF(@p6, ''), profilePhoto), description = COALESCE(@p7, description), DOB = COALESCE(@p8, DOB), " +
                "titleID = COALESCE(@p9, titleID), genderID = COALESCE(@p10, genderID), maritalStatusID = COALESCE(@p11, maritalStatusID), countryID = COALESCE(@p12, countryID), " +
                "cityID = COALESCE(@p13, cityID), isSeller = COALESCE(@p14, isSeller), isActive = @p15, dateModified = CURRENT_TIMESTAMP WHERE profileID = @p0",
                profileID, c.username, c.firstName, c.lastName, c.email, c.phoneNumber, c.profilePhoto, c.description, c.DOB,
                c.titleID, c.genderID, c.maritalStatusID, c.countryID, c.cityID, isSeller, c.isActive);
        }

        /// <summary>Updates the current address of the profile, or adds one when it has none (nothing when no address was posted).</summary>
        static void SaveAddress(int profileID, Client c)
        {
            if (string.IsNullOrEmpty(c.address))
                return;
            if (Db.Execute("UPDATE UserAddress SET address = @p1, addressTypeID = COALESCE(@p2, addressTypeID), cityID = COALESCE(@p3, cityID), countryID = COALESCE(@p4, countryID) " +
                    "WHERE addressID = (SELECT MAX(addressID) FROM UserAddress WHERE profileID = @p0 AND isDeleted = 0)", profileID, c.address, c.addressTypeID, c.cityID, c.countryID) == 0)
                Db.Insert("INSERT INTO UserAddress (profileID, address, addressTypeID, cityID, countryID) VALUES (@p0, @p1, @p2, @p3, @p4)", profileID, c.address, c.addressTypeID, c.cityID, c.countryID);
        }

        /// <summary>Updates one step's columns ("col = @p2, ...", ending in ", ") of the seller row (created first when missing); a seller asked to register again (6) is submitted again (2).</summary>
        static int SaveSeller(Entity.Seller seller, string columns, params object[] values)
        {
            Db.Execute("INSERT OR IGNORE INTO Seller (profileID, FolderID) VALUES (@p0, @p1)", seller.profileID, Guid.NewGuid().ToString());
            var args = new List<object> { seller.profileID, seller.isActive };
            args.AddRange(values);
            return Db.Execute("UPDATE Seller SET " + columns + "isActive = @p1, registrationStatusID = CASE WHEN registrationStatusID = 6 THEN 2 ELSE registrationStatusID END WHERE profileID = @p0", args.ToArray());
        }

        public static Task<string> SaveBuyerInfo(Client client)
        {
            int rows = SaveProfile(client.profileID, client, null);
            SaveAddress(client.profileID, client);
            return Task.FromResult(rows > 0 ? "1" : "0");
        }

        /// <summary>Seller wizard, personal step: the profile (seller.profile, or the flat members of the seller) and its address.</summary>
        public static Task<string> AddEditSellerInfo(Entity.Seller seller)
        {
            Client c = seller.profile ?? new Client();
            c.username = c.username ?? seller.username;
            c.firstName = c.firstName ?? seller.firstName;
            c.lastName = c.lastName ?? seller.lastName;
            c.email = c.email ?? seller.email;
            c.phoneNumber = c.phoneNumber ?? seller.phoneNumber;
            c.profilePhoto = c.profilePhoto ?? seller.profilePhoto;
            c.isActive = seller.isActive;
            int rows = SaveProfile(seller.profileID, c, true);
            SaveAddress(seller.profileID, c);
            SaveSeller(seller, "");
            return Task.FromResult(rows > 0 ? "1" : "0");
        }

        /// <summary>Seller wizard, work step: kitchen title, description, delivery, food categories and documents.</summary>
        public static Task<string> AddEditSellerWorkInfo(Entity.Seller seller)
        {
            int rows = SaveSeller(seller,
                "displayTitle = COALESCE(@p2, displayTitle), description = COALESCE(@p3, description), deliveryRange = COALESCE(@p4, deliveryRange), offerDelivery = @p5, " +
                "deliveryTime = COALESCE(NULLIF(@p6, 0), deliveryTime), FoodCategory = COALESCE(@p7, FoodCategory), logo = COALESCE(NULLIF(@p8, ''), logo), " +
                "banner = COALESCE(NULLIF(@p9, ''), banner), cnicFront = COALESCE(NULLIF(@p10, ''), cnicFront), cnicBack = COALESCE(NULLIF(@p11, ''), cnicBack), ",
                seller.displayTitle, seller.description, seller.deliveryRange, seller.offerDelivery, seller.deliveryTime, seller.FoodCategory,
                seller.logo, seller.banner, seller.cnicFront, seller.cnicBack);
            return Task.FromResult(rows > 0 ? "1" : "0");
        }

        /// <summary>Seller wizard, account step: the bank account the seller is paid to.</summary>
        public static Task<string> AddEditSellerAccInfo(Entity.Seller seller)
        {
            int rows = SaveSeller(seller, "bankName = COALESCE(@p2, bankName), accountTitle = COALESCE(@p3, accountTitle), accountNumber = COALESCE(@p4, accountNumber), ",
                seller.bankName, seller.accountTitle, seller.accountNumber);
            return Task.FromResult(rows > 0 ? "1" : "0");
        }
    }
}
