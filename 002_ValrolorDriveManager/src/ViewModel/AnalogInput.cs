namespace Valrolor.DriveManager.ViewModel
{
    public enum AnalogInputEnum : int
    { 
        NONE,
        SPEED_REFERENCE,          // Speed reference
        TORQUE_REFERENCE,         // Torque reference
        POSITION_REFERENCE,       // Position reference
        TORQUE_LIMIT,             // Torque limit
        ANEMOMETER,               // Anemometer
        SPD_TEST,                  // SPD digital input
        RCD_TEST,                  // RCD digital input
        UNDER_VOLTAGE = 9,        // Under voltage minimum value after step transition
        OVER_VOLTAGE              // Overvoltage maximum value after step transition
    }

    public enum AnalogInputFeedbackEnum : int
    {
        None = 0,
        Analog_Input1 = 1,
        Analog_Input2 = 2
    }

    public enum AnalogInputPumpEnum : int
    {
        NONE,
        SPEED_REFERENCE,          // Speed reference
        TORQUE_REFERENCE,         // Torque reference
        POSITION_REFERENCE,       // Position reference
        TORQUE_LIMIT,             // Torque limit
        MEASURED_PRESSURE,        // pressure reference
        PRESSURE_REFERENCE,       // pressure reference
        FLOW_REFERENCE,           // flow reference
        MEASURED_PRESSURE_2ND_SENSOR = 9  // pressure reference
    }
}
