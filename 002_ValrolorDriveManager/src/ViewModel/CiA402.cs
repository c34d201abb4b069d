/*
 * CiA 402 state and command enums for the view models, plus an internal gantry monitoring
 * selector.
 */
namespace Valrolor.DriveManager.ViewModel
{
    #region Enums

    /// <summary>
    /// State values are not sequential, so only exact matches cast to a named state; 0 is
    /// NOT_READY_TO_SWITCH_ON.
    /// </summary>
    public enum Cia402State : int
    {
        NOT_READY_TO_SWITCH_ON = 0x00,
        SWITCH_ON_DISABLED = 0x40,
        READY_TO_SWITCH_ON = 0x21,
        SWITCHED_ON = 0x23,
        OPERATION_ENABLE = 0x27,
        QUICK_STOP_ACTIVE = 0x07,
        FAULT_REACTION_ACTIVE = 0x0F,
        FAULT = 0x08
    };

    /// <summary>
    /// Same member order as Model.Cia402Command, so the int values match.
    /// </summary>
    public enum Cia402Command : int
    {
        DISABLE_VOLTAGE_COMMAND,
        QUICK_STOP_COMMAND,
        SHUTDOWN_COMMAND,
        SWITCH_ON_COMMAND,
        DISABLE_OPERATION_COMMAND,
        ENABLE_OPERATION_COMMAND,
        FAULT_RESET_COMMAND
    };

    internal enum MonitoringPositionEnum : int
    {
        GANTRY_MAX_POSITION_ERROR = 0,
        GANTRY_MAX_SPEED_ERROR
    }
    #endregion
}
