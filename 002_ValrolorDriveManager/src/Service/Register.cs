/*
 * byte-backed register selectors, CSD as 9 and CID as 10.
 */
namespace Valrolor.DriveManager.Service
{
    public enum Register : byte
    {
        CSD = 9,
        CID = 10
    }
}
