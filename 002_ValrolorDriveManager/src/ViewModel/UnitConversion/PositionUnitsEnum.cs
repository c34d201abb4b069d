/*
 * Eight position units numbered 0 to 7 in declaration order, with incs as 0 and bar as 7.
 */
namespace Valrolor.DriveManager.ViewModel.UnitConversion
{
    /// <summary>
    /// incs,cm,mm,um,grad,inches,Volt,bar
    /// </summary>
    public enum PositionUnitsEnum
    {
        incs,
        cm,
        mm,
        um,
        grad,
        inches,
        Volt,
        bar
    }
}
