/*
 * Stroke position status: OK, or which limit was exceeded.
 */
namespace Valrolor.DriveManager.ViewModel
{
    public enum StrokePositionStatusEnum : int
    {
        OK = 0,
        LEFT_LIMIT_EXCEEDED = 1,
        RIGHT_LIMIT_EXCEEDED = 2

    }
}
