/*
 * Adds nothing to SearchModel; GetAllAdmin reads its filter, sort and paging fields.
 */
namespace Entity
{
    public class AdminSearchModel : SearchModel
    {
    }
}
