/*
 * Velocity unit choices numbered 0 to 3, declared in the Model namespace.
 */
namespace Valrolor.DriveManager.Model
{
    public enum VelocityUnitsEnum
    {
        rpm,
        rad_s,
        incs_s,
        pos_s
    }
}
