namespace Entity
{
    public static class SortOrder
    {
        public const int ASC = 0;
        public const int DESC = 1;
    }
}
