/*
 * Contact-us queries are listed with the name of their status, and admins set the status of, or
 * reply to, several queries at once. Each update picks its rows from a comma-separated id list,
 * returns "1" or "0", and is logged to Timeline only when at least one row changed.
 */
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
            // The LEFT JOIN keeps queries whose statusID has no ContactUsStatus row, and their
            // status comes back null. A null filter becomes "", which matches every query.
            return Task.FromResult(Db.List<Entity.ContactUs>(
                "SELECT c.contactUsID, c.name, c.email, c.phone, c.Address, c.query, c.profileID, c.statusID, st.name AS status, c.reply, c.dateCreated, " +
                "COUNT(*) OVER () AS TotalRecords FROM ContactUs c LEFT JOIN ContactUsStatus st ON st.statusID = c.statusID " +
                "WHERE @p0 = '' OR c.name LIKE '%' || @p0 || '%' OR c.email LIKE '%' || @p0 || '%' OR c.phone LIKE '%' || @p0 || '%' OR c.query LIKE '%' || @p0 || '%'" +
                SortPage.Tail(search, "email=c.email", "name=c.name", "status=st.name", "dateCreated=c.dateCreated"),
                search.SearchedFilterText ?? ""));
        }

        /// <summary>Sets StatusID on every query of the CSV ContactUsIDs.</summary>
        public static Task<string> UpdateQueryStatus(ContactUsReply reply)
        {
            // Putting commas around both the list and each id makes instr match whole ids only.
            // For example, with "3,12" the string becomes ",3,12,", which contains ",12," but not
            // ",1,". A null list becomes "" and matches no row.
            int rows = Db.Execute("UPDATE ContactUs SET statusID = @p1, modifiedBy = @p2 WHERE instr(',' || @p0 || ',', ',' || contactUsID || ',') > 0",
                reply.ContactUsIDs ?? "", reply.StatusID, reply.modifiedBy);
            if (rows > 0) Timeline.Log(reply.modifiedBy, "Contact-us status changed", "Queries " + reply.ContactUsIDs);
            return Task.FromResult(rows > 0 ? "1" : "0");
        }

        /// <summary>Stores the reply on every query of the CSV ContactUsIDs and marks them replied (status 3).</summary>
        public static Task<string> SaveReply(ContactUsReply reply)
        {
            // Rows are chosen the same way, and statusID is set to 3 whatever the current status
            // is.
            int rows = Db.Execute("UPDATE ContactUs SET reply = @p1, statusID = 3, modifiedBy = @p2 WHERE instr(',' || @p0 || ',', ',' || contactUsID || ',') > 0",
                reply.ContactUsIDs ?? "", reply.reply, reply.modifiedBy);
            if (rows > 0) Timeline.Log(reply.modifiedBy, "Contact-us replied", "Queries " + reply.ContactUsIDs);
            return Task.FromResult(rows > 0 ? "1" : "0");
        }
    }
}
