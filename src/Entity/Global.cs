namespace Entity
{
    /// <summary>Session keys: the member names are the keys.</summary>
    public enum Global
    {
        ClientInfo,
        ListCategoryInfo
    }
}
