/*
 * Gallery image row: a file name and title linked through separate integer IDs to a meal, a deal
 * and a seller, with an isDeleted flag.
 */
namespace Entity
{
    public class Gallery
    {
        public int galleryID { get; set; }
        public int galleryTypeID { get; set; }
        public string filename { get; set; }
        public int mealID { get; set; }
        public int dealID { get; set; }
        public int sellerID { get; set; }
        public string title { get; set; }
        public bool isDeleted { get; set; }
    }
}
