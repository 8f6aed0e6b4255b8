/*
 * Grid search over favourites, narrowed to one buyer ID.
 */
namespace Entity
{
    public class FavouriteSearchModel : SearchModel
    {
        public int buyerID { get; set; }
    }
}
