/*
 * Lists seller feature requests, adds new ones and changes their status. Both list methods share
 * Select and its text Search on @p0, and pass sorting and paging to SortPage.Tail with the
 * name=column pairs each list allows. MarkFeatureStatus writes to the timeline when a row changed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entity;

namespace ServiceLink
{
    /// <summary>Requests of sellers to be featured; statusID follows FeatureRequestStatus (1 requested, 2 approved, 3 rejected).</summary>
    public static class FeaturedUser
    {
        /// <summary>
        /// COUNT(*) OVER () is evaluated before LIMIT, so each row carries the total number of
        /// matching requests. The Seller and status joins are LEFT JOINs, so requests that have
        /// neither still appear.
        /// </summary>
        const string Select =
            "SELECT fr.featureRequestID, fr.profileID, s.displayTitle, p.email, p.firstName, p.lastName, fr.startDate, fr.endDate, fr.note, fr.amount, " +
            "fr.statusID, st.name AS status, fr.payed, COUNT(*) OVER () AS TotalRecords FROM FeatureRequest fr JOIN Profile p ON p.profileID = fr.profileID " +
            "LEFT JOIN Seller s ON s.profileID = fr.profileID LEFT JOIN FeatureRequestStatus st ON st.statusID = fr.statusID ";
        /// <summary>
        /// An empty search text matches every request.
        /// </summary>
        const string Search =
            "(@p0 = '' OR s.displayTitle LIKE '%' || @p0 || '%' OR p.email LIKE '%' || @p0 || '%' OR p.firstName LIKE '%' || @p0 || '%' " +
            "OR p.lastName LIKE '%' || @p0 || '%' OR fr.note LIKE '%' || @p0 || '%')";

        public static Task<List<FeatureRequest>> GetAllFeatureRequest(SellerSearchModel search)
        {
            return Task.FromResult(Db.List<FeatureRequest>(Select + "WHERE " + Search +
                SortPage.Tail(search, "displayTitle=s.displayTitle", "email=p.email", "firstName=p.firstName", "lastName=p.lastName", "featureRequestID=fr.featureRequestID", "startDate=fr.startDate"),
                search.SearchedFilterText ?? ""));
        }

        public static Task<string> MarkFeatureStatus(int statusID, int requestID, int adminID)
        {
            // approvedBy records the admin for every status, rejection included.
            int rows = Db.Execute("UPDATE FeatureRequest SET statusID = @p0, approvedBy = @p2 WHERE featureRequestID = @p1", statusID, requestID, adminID);
            if (rows > 0) Timeline.Log(adminID, "Feature request status changed", "Request " + requestID + " to status " + statusID);
            return Task.FromResult(rows > 0 ? "1" : "0");
        }

        public static Task<List<FeatureRequest>> GetSellerFeature(SellerSearchModel search, int profileID)
        {
            // @p1 limits the list to the seller's own requests.
            return Task.FromResult(Db.List<FeatureRequest>(Select + "WHERE fr.profileID = @p1 AND " + Search +
                SortPage.Tail(search, "featureRequestID=fr.featureRequestID", "startDate=fr.startDate", "endDate=fr.endDate", "amount=fr.amount", "status=st.name"),
                search.SearchedFilterText ?? "", profileID));
        }

        public static Task<string> ChangeFeatureReqStatus(int statusID, int requestID, bool payed)
        {
            // Unlike MarkFeatureStatus, this writes no timeline entry.
            int rows = Db.Execute("UPDATE FeatureRequest SET statusID = @p0, payed = @p2 WHERE featureRequestID = @p1", statusID, requestID, payed);
            return Task.FromResult(rows > 0 ? "1" : "0");
        }

        public static Task<string> AddFeatureRequest(int profileID, DateTime startDate, DateTime endDate, string note, string amount)
        {
            decimal value;
            // A non-blank amount that is not a number, such as "abc", returns "0" and nothing is
            // inserted. A blank amount passes with the value 0, and "12.50" is stored as 12.50.
            if (!decimal.TryParse(amount, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out value) && !string.IsNullOrWhiteSpace(amount))
                return Task.FromResult("0");
            // Dates are written as text in the yyyy-MM-dd HH:mm:ss pattern.
            Db.Insert("INSERT INTO FeatureRequest (profileID, startDate, endDate, note, amount) VALUES (@p0, @p1, @p2, @p3, @p4)",
                profileID, startDate.ToString("yyyy-MM-dd HH:mm:ss"), endDate.ToString("yyyy-MM-dd HH:mm:ss"), note, value);
            return Task.FromResult("1");
        }
    }
}
