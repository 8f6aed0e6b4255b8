using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    public static class Dashboard
    {
        public static Task<AdminDashboard> GetAdminDashboardData(int adminID)
        {
            throw new NotImplementedException();
        }
    }
}
