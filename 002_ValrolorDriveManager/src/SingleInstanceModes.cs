/*
 * Declares the mode values NotInited and ForEveryUser; no behaviour here.
 */
namespace Valrolor.DriveManager
{
    public enum SingleInstanceModes
    {
        NotInited,
        ForEveryUser
    }
}
