/*
 * Grid search for deals, narrowed by seller ID and title.
 */
namespace Entity
{
    public class DealSearchModel : SearchModel
    {
        public int sellerID { get; set; }
        public string title { get; set; }
    }
}
