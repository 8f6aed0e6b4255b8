/*
 * Grid search over timeline entries, narrowed to one profile ID.
 */
namespace Entity
{
    public class TimelineSearchModel : SearchModel
    {
        public int profileID { get; set; }
    }
}
