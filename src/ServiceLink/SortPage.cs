using System;
using System.Collections.Generic;
using Entity;

namespace ServiceLink
{
    /// <summary>The ORDER BY / LIMIT tail of a paged grid query; the sort column goes through the caller's whitelist (first entry = default).</summary>
    internal static class SortPage
    {
        /// <summary>
        /// Entries are "name=sqlExpression", or just "name" when both are the same; later duplicate
        /// names win.
        /// </summary>
        public static string Tail(SearchModel search, params string[] columns)
        {
            var allowed = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in columns)
            {
                var parts = pair.Split('=');
                allowed[parts[0]] = parts[parts.Length - 1];
            }
            string column;
            if (!allowed.TryGetValue((search.SortColumn ?? "").Trim(), out column))
                column = allowed[columns[0].Split('=')[0]];
            // A size of 0 or less becomes LIMIT -1, which SQLite reads as no limit, with offset 0.
            int size = search.PageSize > 0 ? search.PageSize : -1;
            // Page 3 at size 25 gives offset 50.
            int offset = search.PageNumber > 1 && size > 0 ? (search.PageNumber - 1) * size : 0;
            return " ORDER BY " + column + (search.SortDirection == SortingDirection.Descending ? " DESC" : " ASC") + " LIMIT " + size + " OFFSET " + offset;
        }
    }
}
