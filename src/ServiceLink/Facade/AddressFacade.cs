using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink.Facade
{
    public class AddressFacade
    {
        public UserAddress GetaddressByID(int profileID, string conn)
        {
            throw new NotImplementedException();
        }

        public List<AddressType> GetaddressTypes(string conn)
        {
            throw new NotImplementedException();
        }

        public int Insert(UserAddress address, string conn)
        {
            throw new NotImplementedException();
        }

        public int Updateaddress(UserAddress address, string conn)
        {
            throw new NotImplementedException();
        }
    }
}
