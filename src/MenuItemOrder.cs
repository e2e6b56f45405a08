/*
 * Sixteen menu entries; each value is its declaration position, from Disconnect at 0 to Exit at
 * 15.
 */
namespace DSOGen3
{
    public enum MenuItemOrder
    {
        Disconnect,
        SaveConfigurations,
        LoadConfigurations,
        SaveLayout,
        LoadLayout,
        SetupSParam,
        S21Settings,
        AdditionalSettings,
        MeasurementSettings,
        OpticalSettings,
        SingleModeWavelength,
        MultiModeWavelength,
        ResetFactoryDefaults,
        DeviceInfo,
        About,
        Exit
    }
}
