/*
 * Two run states; Play is value 0 and so the default.
 */
namespace DSOGen3
{
    public enum RunModeEnum
    {
        Play,
        Pause
    }
}
