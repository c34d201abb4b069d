namespace Valrolor.DriveManager.ViewModel
{

    /// <summary>
    /// Digital Outputs Selection Enumerator
    /// </summary>
    public enum DigitalOutputEnum : int
    {
        NONE,
        HALT_IS_ACTIVE = 7,         // Halt is active
        STOP_IS_ACTIVE = 8,         // Stop is active
        MOTOR_DIR_CLOCKWISE = 9,    // Motor direction is clockwise
        MOTOR_DIR_ANTCLOCKWISE = 10,// Motor direction is counter-clockwise
        MOTOR_NULL_SPEED = 11,       // Motor speed is null
        BUS_LOAD = 12,
        TURBINE_STATUS = 13,
        PRESSURE_CONTROL_ACTIVE = 14,
        CLOSED_CONTROL_LOOP = 15,
        DRIVE_DISABLED = 16,
        VELOCITY_FOLLOWING_ERROR,
    }
}
