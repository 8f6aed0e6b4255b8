/*
 * Adds nothing to SearchModel; GetAllBuyers reads its filter, sort and paging fields.
 */
namespace Entity
{
    public class BuyerSearchModel : SearchModel
    {
    }
}
