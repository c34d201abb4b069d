/*
 * Local_SC and Analogic_SC are 8 above Local and Analogic (9 and 11), and Remote_SC is 8.
 */
namespace Valrolor.DriveManager.ViewModel
{
    public enum WorkingModeEnum : int
    {
        EtherCAT = 0,
        Local = 1,
        Analogic = 3,
        MasterControlled = 4,
        Remote_SC = 8,
        Local_SC = 9,
        Analogic_SC = 11

    };
}
