namespace Valrolor.DriveManager.ViewModel.UnitConversion
{
    public enum VelocityUnitsEnum
    {
        rpm,
        rad_s,
        incs_s,
        pos_s
    }
}
