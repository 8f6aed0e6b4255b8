/*
 * Category row with audit IDs, an active flag, name and description, plus a TotalRecords value
 * carried on each row as Profile does.
 */
namespace Entity
{
    public class Category
    {
        public int categoryID { get; set; }
        public int TotalRecords { get; set; }
        public int createdBy { get; set; }
        public int modifiedBy { get; set; }
        public bool isActive { get; set; }
        public string name { get; set; }
        public string description { get; set; }
    }
}
