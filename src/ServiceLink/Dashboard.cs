/*
 * The admin dashboard counts come from a single SELECT made of six scalar subqueries, whose
 * aliases Db maps onto the properties of AdminDashboard.
 */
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
            // Buyers are undeleted profiles that hold roleID 4. Orders are counted only when
            // orderStatusID is above 0, and pending sellers are those with registrationStatusID 2.
            return Task.FromResult(Db.One<AdminDashboard>(
                "SELECT (SELECT COUNT(*) FROM Seller WHERE isDeleted = 0) AS totalSellers, " +
                "(SELECT COUNT(*) FROM Profile p WHERE p.isDeleted = 0 AND EXISTS (SELECT 1 FROM UserRole r WHERE r.profileID = p.profileID AND r.roleID = 4)) AS totalBuyers, " +
                "(SELECT COUNT(*) FROM Meal WHERE isDeleted = 0) AS totalMeals, " +
                "(SELECT COUNT(*) FROM Deal WHERE isDeleted = 0) AS totalDeals, " +
                "(SELECT COUNT(*) FROM Orders WHERE isDeleted = 0 AND orderStatusID > 0) AS totalOrders, " +
                "(SELECT COUNT(*) FROM Seller WHERE isDeleted = 0 AND registrationStatusID = 2) AS pendingSellers"));
        }
    }
}
