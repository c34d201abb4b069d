/*
 * Reference source choices 0 to 3; INTERNAL is the default.
 */
namespace Valrolor.DriveManager.ViewModel
{
    public enum ReferenceTypeEnum : int
    {
        INTERNAL = 0,
        CAN = 1,
        AUX_IN1 = 2,
        AUX_IN2 = 3
    }
}
