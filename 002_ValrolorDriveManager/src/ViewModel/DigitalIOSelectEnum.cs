namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// Digital Inputs Selection Enumerator
    /// </summary>
    public enum DigitalIOSelectEnum : int
    {
        WIND_EMERGENCY = -2,
        SAFETY_FEED_FORWARD = -1,
        NONE = 0,
        FAULT_RESET = 1,                // Fault Reset
        DRIVE_ENABLE = 2,               // Drive Enable
        REFERENCE_ENABLE = 3,           // Reference Enable
        QUICK_STOP = 4,                 // Quick Stop
        CW_LIMIT_SWITCH = 5,            // CW limit switch
        CCW_LIMIT_SWITCH = 6,           // CCW limit switch
        NO_REFERENCE_ENABLE_SIGNAL = 7, // No reference enable signal
        ACTIVE_EMERGENCY_STOP = 8,      // Active Emergency Stop
        CW = 9,                         // Clock Wise
        CCW = 10,                       // Counter Clock Wise
        HALTED_AXIS = 11,               // Halted axis
        EXTERNAL_FAULT = 12             // External fault
    };
}
