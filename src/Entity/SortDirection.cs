namespace Entity
{
    public static class SortDirection
    {
        public const int Ascending = 0;
        public const int Descending = 1;
    }
}
