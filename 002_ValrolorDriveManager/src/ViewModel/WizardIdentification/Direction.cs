/*
 * Two directions, with Positive as 0 and Negative as 1.
 */
namespace Valrolor.DriveManager.ViewModel.WizardIdentification
{
    public enum Direction
    {
        Positive, Negative
    }
}
