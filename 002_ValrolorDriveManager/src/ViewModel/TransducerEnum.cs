/*
 * Transducer types 0 to 10 with every value used; None (0) and Disabled (6) are declared last.
 */
namespace Valrolor.DriveManager.ViewModel
{
    public enum TransducerEnum : int
    {
        Encoder_Stegmann = 1,
        Endat22 = 2,
        Sincoder5Vcc = 3,
        Sincoder8Vcc = 4,
        Resolver = 5,
        IncrementalEncoder = 7,
        HallSensors = 8,
        Endat01 = 9,
        Biss = 10,
        None = 0,
        Disabled = 6
    }
}
