/*
 * Two capture modes: Single, the default value 0, and Continuous.
 */
namespace DSOGen3
{
    public enum CaptureModes
    {
        Single,
        Continuous
    }
}
