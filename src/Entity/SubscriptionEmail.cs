/*
 * An e-mail address with a nullable subscription ID.
 */
namespace Entity
{
    public class SubscriptionEmail
    {
        public int? SubscriptionID { get; set; }
        public string email { get; set; }
    }
}
