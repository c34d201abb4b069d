/*
 * Lookup table, field weakening and gain scheduling selectors; every enum here has a zero member,
 * so defaults read as LU_GANTRY, the fully disabled LUT configuration, DISABLED,
 * FW_IDLIMIT_ENABLED or FW_LOW_SLOPE.
 */
namespace Valrolor.DriveManager.ViewModel
{
    public enum LookUpType : int
    {
        LU_GANTRY = 0,
        LU_WIND = 1,
        GS_POSITION = 2,
        GS_VELOCITY = 3,
        GS_PRESSURE = 4,
        GS_PRESSURE_2 = 5,
        LU_ELECTROMAGNET = 6,
        LU_THETA = 7,
        LU_FW = 8
    }

    public enum LUTConfigurationEnum : int
    {
        PresTarget_Disabled__VelTarget_Disabled = 0,
        PresTarget_Enabled_ErrPres__VelTarget_Enabled_Velocity,
        PresTarget_Enabled_PresRef__VelTarget_Enabled_Velocity,
        PresTarget_Disabled__VelTarget_Enabled_Velocity,
        PresTarget_Enabled_PresRef__VelTarget_Disabled
    }

    public enum FieldWeakeningEnum : int
    {
        DISABLED = 0,
        STANDARD,
        INTEGRATIVE,
        LUT
    }

    /// <summary>
    /// The non-zero values 0x8 here and 0x4 in FieldWeakeningSlopeEnum are distinct bits above
    /// FieldWeakeningEnum's range of 0 to 3.
    /// </summary>
    public enum FieldWeakeningIDLimitEnum : int
    {
        FW_IDLIMIT_ENABLED = 0,
        FW_IDLIMIT_DISABLED = 0x8
    }

    public enum FieldWeakeningSlopeEnum : int
    {
        FW_LOW_SLOPE = 0,
        FW_HI_SLOPE = 0x4
    }

    public enum GainSchedulingEnableEnum : int
    {
        DISABLED = 0,
        ENABLED = 1
    }

}
