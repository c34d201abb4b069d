namespace Valrolor.DriveManager.ViewModel
{
    public enum BrakeOutputEnum : int
    {
        STANDARD, // BLOCKED_OUT in case of STO active
        DIG_OUT_1,
        DIG_OUT_2
    }  
}
