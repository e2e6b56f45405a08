/*
 * Capture states, with Ready first as the default, then Acquiring, Stopped and Error.
 */
namespace DSOGen3
{
    public enum CaptureStatus
    {
        Ready,
        Acquiring,
        Stopped,
        Error
    }
}
