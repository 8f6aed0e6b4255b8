/*
 * Reads lookup rows for the facade layer: active, undeleted categories by name and the order
 * status types in id order, each method running one query through Db.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink.Facade
{
    public class LookupFacade
    {
        public List<Entity.Category> ListCategories(string conn)
        {
            // Keeps only rows with isActive 1 and isDeleted 0, sorted by name;
            // Lookup.GetAllCategories runs the same query, so both lists agree.
            return Db.List<Entity.Category>("SELECT categoryID, name, description, isActive FROM Category WHERE isActive = 1 AND isDeleted = 0 ORDER BY name");
        }

        public List<Statuses> OrderStatuses(string conn)
        {
            return Db.List<Statuses>("SELECT orderStatusID, statusName FROM OrderStatusType ORDER BY orderStatusID");
        }

        /// <summary>One order status; an empty one when there is none.</summary>
        public Statuses GetOrderStatusByID(int orderStatusID, string conn)
        {
            return Db.One<Statuses>("SELECT orderStatusID, statusName FROM OrderStatusType WHERE orderStatusID = @p0", orderStatusID);
        }
    }
}
