/*
 * Output sync types 0 to 3, named by their own numbers.
 */
namespace Valrolor.DriveManager.ViewModel
{
    public enum OutSyncTypeEnum : int
    {
        OUT_SYNC_TYPE_0 = 0,
        OUT_SYNC_TYPE_1 = 1,
        OUT_SYNC_TYPE_2 = 2,
        OUT_SYNC_TYPE_3 = 3
        
    }
}
