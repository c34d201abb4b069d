/*
 * PWM frequencies in hertz, e.g. PWM16Khz is 16000; there is no zero member.
 */
namespace Valrolor.DriveManager.ViewModel
{
    public enum PWMFrequencyEnum : int
    {
        PWM4Khz = 4000,
        PWM8Khz = 8000,
        PWM16Khz = 16000,
        PWM32Khz = 32000

    };
}
