namespace Entity
{
    /// <summary>Paging, sorting and search text of a DataTables grid (PageNumber is 1-based, SortDirection 0 asc / 1 desc).</summary>
    public class SearchModel
    {
        public int PageNumber { get; set; }
        public int PageSize { get; set; }
        public string SortColumn { get; set; }
        public int SortDirection { get; set; }
        public string SearchedFilterText { get; set; }
    }
}
