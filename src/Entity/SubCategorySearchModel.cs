/*
 * Adds no fields to SearchModel's paging, sorting and filter text.
 */
namespace Entity
{
    public class SubCategorySearchModel : SearchModel
    {
    }
}
