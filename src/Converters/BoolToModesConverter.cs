namespace DSOGen3.Converters
{
    /// <summary>
    /// The parameter is the Modes value of the button. The button is checked when it is the
    /// selected mode; checking it selects that mode, and unchecking changes nothing: the same rule
    /// as ObjectEqualityConverter.
    /// </summary>
    public class BoolToModesConverter : ObjectEqualityConverter
    {
    }
}
