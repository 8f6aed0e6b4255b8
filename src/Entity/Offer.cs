/*
 * An offer ID paired with its coupon text.
 */
namespace Entity
{
    public class Offer
    {
        public int OfferID { get; set; }
        public string coupon { get; set; }
    }
}
