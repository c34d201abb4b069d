/*
 * Callback signature that takes a boolean result and returns nothing.
 */
namespace Valrolor.DriveManager.ViewModel.WizardIdentification
{
    public delegate void GoNextDelegate(bool result);
}
