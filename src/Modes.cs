/*
 * Modes Eye, Pat, S21, Freq and Jit, with None last at 5.
 */
namespace DSOGen3
{
    public enum Modes
    {
        Eye,
        Pat,
        S21,
        Freq,
        Jit,
        None
    }
}
