/*
 * Enumerations for drive model variants and CiA 402 command requests; both start at zero and
 * number their members in declaration order.
 */
namespace Valrolor.DriveManager.Model
{
    public enum DriveVersionEnum
    {
        STD,
        WIND_GRID,
        WIND_GEN,
        GANTRY,
        V1_45_ND,
    }

    public enum Cia402Command
    {
        DISABLE_VOLTAGE_COMMAND,
        QUICK_STOP_COMMAND,
        SHUTDOWN_COMMAND,
        SWITCH_ON_COMMAND,
        DISABLE_OPERATION_COMMAND,
        ENABLE_OPERATION_COMMAND,
        FAULT_RESET_COMMAND
    };
}
