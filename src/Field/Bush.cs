/*
 * The decoration that the id "bush" turns into.
 */
namespace Field
{
    public class Bush : Decorator
    {
    }
}
