/*
 * uint-backed device command codes numbered 0 to 3 in order.
 */
namespace Valrolor.DriveManager.Service
{
    public enum SffdiskDcmd : uint
    {
        GetVersion = 0x00000000,
        LockChannel = 0x00000001,
        UnlockChannel = 0x00000002,
        DeviceCommand = 0x00000003
    }
}
