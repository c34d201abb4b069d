/*
 * Values differ from the named supply voltages, e.g. SupplyVoltage400V is 570.
 */
namespace Valrolor.DriveManager.ViewModel
{
    public enum VBusEnum : int
    {
        SupplyVoltage24V = 24,
        SupplyVoltage230V = 330, 
        SupplyVoltage400V = 570,
        SupplyVoltage480V = 680
    }
}
