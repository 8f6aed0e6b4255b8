/*
 * Works out the window of page links for a result list from a total item count, the current page
 * and the page size, and exposes the results as read-only properties.
 */
using System;

namespace ValbeDex.Models
{
    /// <summary>Page links of a result list: at most 10 page numbers around the current page.</summary>
    public class Pager
    {
        public Pager(int totalItems, int currentPage, int PageSize)
        {
            // Example: 95 items at 10 per page give 10 pages. A PageSize of 0 makes the decimal
            // division throw.
            int totalPages = (int)Math.Ceiling(totalItems / (decimal)PageSize);
            // Clamps the current page into 1..totalPages, or to 1 when there are no pages.
            currentPage = Math.Max(1, Math.Min(currentPage, Math.Max(totalPages, 1)));
            int startPage = Math.Max(1, currentPage - 5);
            // Example: page 8 of 10 gives StartPage 3 and EndPage 10. With 0 items, EndPage is 0
            // and StartPage is 1.
            int endPage = Math.Min(totalPages, startPage + 9);

            TotalItems = totalItems;
            CurrentPage = currentPage;
            this.PageSize = PageSize;
            TotalPages = totalPages;
            StartPage = startPage;
            EndPage = endPage;
        }

        public int TotalItems { get; private set; }
        public int CurrentPage { get; private set; }
        public int PageSize { get; private set; }
        public int TotalPages { get; private set; }
        public int StartPage { get; private set; }
        public int EndPage { get; private set; }
    }
}
