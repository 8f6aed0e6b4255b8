using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    public static class Country
    {
        public static Task<Entity.Country> GetCountryByID(int countryID)
        {
            throw new NotImplementedException();
        }

        public static Task<string> EditCountryConfiguration(Entity.Country country)
        {
            throw new NotImplementedException();
        }

        public static Task<string> MarkCountryActive(Entity.Country country)
        {
            throw new NotImplementedException();
        }

        public static Task<List<Entity.Country>> GetCountries()
        {
            throw new NotImplementedException();
        }
    }
}
