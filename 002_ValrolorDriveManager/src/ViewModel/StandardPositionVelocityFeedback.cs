/*
 * Feedback sensor, thermal sensor, temperature estimation and position/velocity feedback
 * selectors; SensorSelectEnum values run 0 to 4 but are declared in another order.
 */
using System;

namespace Valrolor.DriveManager.ViewModel
{
    #region Enum

    public enum SensorSelectEnum : int
    {
        Standard_ResolverX3 = 0x04,
        Standard_EncoderX2 = 0x03,
        Standard_InterfacesX3_X2 = 0x02,
        Standard_Encoder_And_OptionX2_X1 = 0x00,
        Standard_Resolver_And_OptionX3_X1 = 0x01
    }


    public enum ThermalFeedbackEnum : int
    {
        NONE = 0,
        RESERVED = 1,
        PTC = 2,
        NTC = 3,
        PT1000 = 4,
        KTY_84_130 = 5,
        KTY_FROM_ENCODER = 6,
        PT1000_FROM_ENCODER = 7
        
    }

    public enum TemperatureEstimationAlgorithmEnum : int
    {
        OFF = 0,
        ON = 1
    }

    #endregion

    /// <summary>
    /// Values are single bits but the enum lacks [Flags], so a combination such as 0x03 has no name
    /// and ToString prints the number.
    /// </summary>
    public enum PositionVelocityFeedbackEnum : int
    {
        None = 0x00,
        First_STD_InterfaceX3 = 0x01,
        Second_STD_InterfaceX2 = 0x02,
        OPT_InterfaceX1 = 0x04,
        AUX_Input = 0x08,
        
    }
}
