/*
 * Grid search for sellers, narrowed by a registration status integer.
 */
namespace Entity
{
    public class SellerSearchModel : SearchModel
    {
        public int RegistrationStatus { get; set; }
    }
}
