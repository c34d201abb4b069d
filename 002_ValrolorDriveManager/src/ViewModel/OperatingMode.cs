/*
 * Operating mode, ProfiDrive positioning state, positioning type, identification type and LT
 * status enums; all of them except OperatingModeEnum have a zero member.
 */
namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// The positive members carry the CiA 402 modes-of-operation numbers and the negative ones lie
    /// outside them; there is no zero member, so default(OperatingModeEnum) is unnamed, and gaps
    /// such as -3, -14 and 2 cast to no member.
    /// </summary>
    public enum OperatingModeEnum : int
    {
        CurrentTuningMode = -88,
        SmartMotor = -80,
        ProfiDrivePositionMode = -55,
        IdReferenceMode = -28,
        ElectroMagnetMode = -27,
        HydraulicCtrlModeTest = -26,
        HydraulicCtrlModeFieldBus = -25,
        HomingLinearMode = -24,
        BoatTorqueMode = -23,
        BoatVelocityMode = -22,
        HydraulicCtrlModeAnalog = -21,
        ValvotoTorqueMode = -20,
        EnergyMode = -19,
        ValvotoVelocityMode = -18,
        /// <summary>
        /// The WindGen values do not follow the suffixes: Mode1 is -13, Mode2 -15, Mode4 -16, Mode3
        /// -17.
        /// </summary>
        WindGenMode3 = -17,
        WindGenMode4 = -16,
        WindGenMode2 = -15,
        WindGenMode1 = -13,
        WindGenMode = -12,
        SensorlessMode = -11,
        MagnetMode = -10,
        GantryMode = -9,
        AnalogAngularMode = -8,
        RotoTraslaHoming = -7,
        BusControlMode = -6,
        AnalogVelocity = -5,
        AnalogTorque = -4,
        InternalVelocity = -2,
        InternalTorque = -1,
        ProfilePosition = 1,
        ProfileVelocity = 3,
        Homing = 6,
        CyclicSyncPosition = 8,
        CyclicSyncVelocity = 9,
        CyclicSyncTorque = 10
    }

    /// <summary>
    /// Values run 0 to 8 in declaration order, S_451_BIS included.
    /// </summary>
    public enum ProfiDrivePositionModeState : int
    {
        S_41 = 0,
        S_42 = 1,
        S_43 = 2,
        S_441 = 3,
        S_442 = 4,
        S_451 = 5,
        S_451_BIS = 6,
        S_452 = 7,
        S_453 = 8
    }

    public enum PositioningType : int
    {
        COMPLETE_POSITIONING = 0,
        CHANGE_SET_IMMEDIATELY = 1
    }

    public enum IdentificationType : int
    {
        NONE = 0,
        TORQUE_NOISE = 1,
        SPEED_NOISE = 2,
        TORQUE_STEP = 3
    }

    public enum LTStatus : int
    {
        WAIT = 0,
        START = 1,
        MAXPOWER = 2,
        OVERPOWER = 3,
        OVERTORQUE = 4,
        MANUAL = 5,
        LIMITED = 6
    }
}
