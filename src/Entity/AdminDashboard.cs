/*
 * Six integer counters for one dashboard: sellers, buyers, meals, deals, orders and sellers
 * pending.
 */
namespace Entity
{
    public class AdminDashboard
    {
        public int totalSellers { get; set; }
        public int totalBuyers { get; set; }
        public int totalMeals { get; set; }
        public int totalDeals { get; set; }
        public int totalOrders { get; set; }
        public int pendingSellers { get; set; }
    }
}
