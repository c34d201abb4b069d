namespace Valrolor.DriveManager.ViewModel
{
    public enum AnalogOutputEnum : int
    {
        NONE,
        VBUS,                    // DC link voltage
        CURRENT_REFERENCE,            // Amplitude current reference
        IQ_CURRENT,                // I current
        CURRENT_PHASE_U,          // U phase current
        CURRENT_PHASE_V,          // V phase current
        CURRENT_POSITION,         // Position transducer 1
        SIN_AX_1,                 // sine of the first axis resolver
        COS_AX_1,                 // cosine of the first axis resolver
        CURRENT_SPEED_MOTOR,      // Motor speed
        INTERNAL_SIZE,            // Used for the initialization of the tuple.
        SPD_TEST,                 // Test mode in case of SPD digital input
        
    }

    public enum AnalogOutputPumpEnum : int
    {
        NONE,
        VBUS,                       // DC link voltage
        CURRENT_REFERENCE,            // Amplitude current reference
        IQ_CURRENT,                // I current
        CURRENT_PHASE_U,          // U phase current
        CURRENT_PHASE_V,          // V phase current
        CURRENT_POSITION,         // Position transducer 1
        CURRENT_SPEED_MOTOR = 9,  // Motor speed
        INTERNAL_SIZE,       // Used for the initialization of the tuple.
        MEASURED_PRESSURE,      // Measured Pressure
        VELOCITY_DEMAND, // Velocity Demand of pump
    }
}
