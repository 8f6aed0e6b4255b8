/*
 * Paged lists for seller pages: notifications, and orders together with the Statuses list offered
 * beside them.
 */
using System.Collections.Generic;
using Entity;
using ValbeDex.Models;

namespace ValbeDex.ViewModel
{
    public class NotificationsViewModel
    {
        public List<Notification> Notifications { get; set; }
        public int NotificationsCount { get; set; }
        public Pager Pager { get; set; }
    }

    public class SellerOrdersViewModel
    {
        public List<Order> Orders { get; set; }
        public int OrdersCount { get; set; }
        public Pager Pager { get; set; }
        public List<Statuses> Statuses { get; set; }
    }
}
