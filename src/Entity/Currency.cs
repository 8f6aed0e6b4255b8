/*
 * Currency lookup row holding an ID, a name and the sign text.
 */
namespace Entity
{
    public class Currency
    {
        public int currencyID { get; set; }
        public string name { get; set; }
        public string currSign { get; set; }
    }
}
