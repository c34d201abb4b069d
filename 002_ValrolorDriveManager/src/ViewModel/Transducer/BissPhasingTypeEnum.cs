/*
 * Two phasing storage options, with StoreOnEncoder as 0 and StoreOnDrive as 1.
 */
namespace Valrolor.DriveManager.ViewModel.Transducer
{
    public enum BissPhasingTypeEnum
    {
        StoreOnEncoder, StoreOnDrive
    }
}
