using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    public static class ContactUs
    {
        public static Task<List<Entity.ContactUs>> GetAllContactUs(ContactUsSearchModel search)
        {
            throw new NotImplementedException();
        }

        public static Task<string> UpdateQueryStatus(ContactUsReply reply)
        {
            throw new NotImplementedException();
        }

        public static Task<string> SaveReply(ContactUsReply reply)
        {
            throw new NotImplementedException();
        }
    }
}
