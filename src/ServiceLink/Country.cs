/*
 * Country rows are read, and admins change a country's currency, distance unit, halal flag, rate
 * and active flag. Each change returns "1" or "0" and is logged to Timeline only when a row was
 * updated. These queries do not filter on isDeleted.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    public static class Country
    {
        /// <summary>
        /// GetCountryByID appends a WHERE clause to this shared select list, and GetCountries
        /// appends an ORDER BY.
        /// </summary>
        const string Columns = "SELECT countryID, name, currencyID, currSign, distanceUnitID, unit, isHalal, rate, isActive, modifiedBy FROM Country";

        public static Task<Entity.Country> GetCountryByID(int countryID)
        {
            // When the id is unknown, Db.One returns an empty Country.
            return Task.FromResult(Db.One<Entity.Country>(Columns + " WHERE countryID = @p0", countryID));
        }

        /// <summary>Currency and distance unit by id (their sign and name follow from the look-ups), halal flag and rate.</summary>
        public static Task<string> EditCountryConfiguration(Entity.Country country)
        {
            // The sign read from Currency by id takes priority, then the posted currSign, then the
            // stored value; unit follows the same order. An id of 0 or null finds no look-up row,
            // and NULLIF keeps the stored id. For example, currencyID 0 with currSign "X" stores
            // "X" and leaves currencyID unchanged. isHalal is always overwritten, while rate
            // changes only when it is non-null.
            int rows = Db.Execute(
                "UPDATE Country SET currSign = COALESCE((SELECT currSign FROM Currency WHERE currencyID = @p1), @p3, currSign), " +
                "unit = COALESCE((SELECT name FROM DistanceUnit WHERE distanceUnitID = @p2), @p4, unit), " +
                "currencyID = COALESCE(NULLIF(@p1, 0), currencyID), distanceUnitID = COALESCE(NULLIF(@p2, 0), distanceUnitID), " +
                "isHalal = @p5, rate = COALESCE(@p6, rate), modifiedBy = @p7 WHERE countryID = @p0",
                country.countryID, country.currencyID, country.distanceUnitID, country.currSign, country.unit, country.isHalal, country.rate, country.modifiedBy);
            if (rows > 0) Timeline.Log(country.modifiedBy, "Country configured", "Country " + country.countryID);
            return Task.FromResult(rows > 0 ? "1" : "0");
        }

        public static Task<string> MarkCountryActive(Entity.Country country)
        {
            // Because there is no isDeleted condition, rows is 0 only when the id does not exist.
            int rows = Db.Execute("UPDATE Country SET isActive = @p1, modifiedBy = @p2 WHERE countryID = @p0", country.countryID, country.isActive, country.modifiedBy);
            if (rows > 0) Timeline.Log(country.modifiedBy, country.isActive ? "Country activated" : "Country deactivated", "Country " + country.countryID);
            return Task.FromResult(rows > 0 ? "1" : "0");
        }

        /// <summary>Every country, inactive ones too (admin grid).</summary>
        public static Task<List<Entity.Country>> GetCountries()
        {
            return Task.FromResult(Db.List<Entity.Country>(Columns + " ORDER BY name"));
        }
    }
}
