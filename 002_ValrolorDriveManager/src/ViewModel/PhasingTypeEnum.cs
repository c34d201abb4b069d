/*
 * Phasing procedure choices 0 to 3; StandardSet is the default.
 */
namespace Valrolor.DriveManager.ViewModel
{
    public enum PhasingTypeEnum : int
    {
        StandardSet = 0,
        StandardRead = 1,
        Advanced1 = 2,
        Advanced2 = 3,
    }
}
