/*
 * Acceleration unit choices, declared in the Model namespace though kept in the UnitConversion
 * folder.
 */
namespace Valrolor.DriveManager.Model
{
    public enum AccelerationUnitsEnum
    {
        rpm_s,
        rad_s2,
        incs_s2,
        pos_s2
    }
}
