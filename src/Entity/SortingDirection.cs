/*
 * Sort direction codes that are compared against SortDirection: 0 is ascending and 1 is
 * descending.
 */
namespace Entity
{
    public static class SortingDirection
    {
        public const int Ascending = 0;
        public const int Descending = 1;
    }
}
