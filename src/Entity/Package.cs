/*
 * Seller package keyed by PackageID and SellerID, with title, description, integer package type,
 * price, image, active flag and display title.
 */
namespace Entity
{
    public class Package
    {
        public int PackageID { get; set; }
        public int SellerID { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public int PackageType { get; set; }
        public decimal price { get; set; }
        public string image { get; set; }
        public bool isActive { get; set; }
        public string displayTitle { get; set; }
    }
}
