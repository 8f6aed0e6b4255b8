/*
 * Reads and writes the postal addresses of profiles in the UserAddress table through Db, and lists
 * the address types. Db.Insert returns the new id, and Insert copies it onto the address. Updates
 * return the number of changed rows.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink.Facade
{
    public class AddressFacade
    {
        /// <summary>The current (newest) address of a profile; an empty one when it has none.</summary>
        public UserAddress GetaddressByID(int profileID, string conn)
        {
            // Rows marked deleted are skipped, and the row with the highest addressID counts as
            // the current address.
            return Db.One<UserAddress>("SELECT * FROM UserAddress WHERE profileID = @p0 AND isDeleted = 0 ORDER BY addressID DESC LIMIT 1", profileID);
        }

        public List<AddressType> GetaddressTypes(string conn)
        {
            return Db.List<AddressType>("SELECT addressTypeID, name FROM AddressType ORDER BY addressTypeID");
        }

        public int Insert(UserAddress address, string conn)
        {
            address.addressID = Db.Insert("INSERT INTO UserAddress (profileID, addressTypeID, address, cityID, countryID) VALUES (@p0, @p1, @p2, @p3, @p4)",
                address.profileID, address.addressTypeID, address.address, address.cityID, address.countryID);
            return address.addressID;
        }

        public int Updateaddress(UserAddress address, string conn)
        {
            // A null field keeps its stored value. Because profileID is checked too, an address id
            // that belongs to another profile changes nothing and gives 0.
            return Db.Execute("UPDATE UserAddress SET addressTypeID = COALESCE(@p1, addressTypeID), address = COALESCE(@p2, address), cityID = COALESCE(@p3, cityID), countryID = COALESCE(@p4, countryID) WHERE addressID = @p0 AND profileID = @p5",
                address.addressID, address.addressTypeID, address.address, address.cityID, address.countryID, address.profileID);
        }
    }
}
