/*
 * Keeps a per-profile activity log in the LogTimeline table. Log appends a row after a SubCategory
 * change succeeds, and GetUserTimeline reads back one profile's rows with the same text filter and
 * SortPage.Tail clause used for sub-categories.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    public static class Timeline
    {
        public static Task<List<LogTimeline>> GetUserTimeline(TimelineSearchModel search)
        {
            return Task.FromResult(Db.List<LogTimeline>(
                "SELECT logTimelineID, profileID, name, description, IPAddress, machineSignature, dateCreated, COUNT(*) OVER () AS TotalRecords FROM LogTimeline " +
                "WHERE profileID = @p0 AND (@p1 = '' OR name LIKE '%' || @p1 || '%' OR description LIKE '%' || @p1 || '%')" +
                SortPage.Tail(search, "name", "description", "dateCreated"),
                search.profileID, search.SearchedFilterText ?? ""));
        }

        /// <summary>Appends a row to the activity log of a user (the admin mutations write here).</summary>
        internal static void Log(int profileID, string name, string description)
        {
            // Only profileID, name and description are supplied; IPAddress, machineSignature and
            // dateCreated are not set here.
            Db.Execute("INSERT INTO LogTimeline (profileID, name, description) VALUES (@p0, @p1, @p2)", profileID, name, description);
        }
    }
}
