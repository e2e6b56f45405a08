/*
 * An empty class with no members and no state.
 */
namespace DSOGen3
{
    public class SemaphoreLocker
    {
    }
}
