/*
 * Wraps a single User in its node property.
 */
namespace Entity
{
    public class SessionObject
    {
        public User node { get; set; }
    }
}
