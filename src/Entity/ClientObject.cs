/*
 * Declares an empty class that holds no fields or behaviour.
 */
namespace Entity
{
    public class ClientObject
    {
    }
}
