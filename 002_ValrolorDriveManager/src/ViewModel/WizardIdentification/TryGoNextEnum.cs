/*
 * Three outcomes, with OK as 0, ERROR as 1 and WAIT as 2.
 */
namespace Valrolor.DriveManager.ViewModel.WizardIdentification
{
    public enum TryGoNextEnum
    {
        OK, ERROR, WAIT
    }
}
