using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel.WizardIdentification
{
    /// <summary>Base of the identification wizard's view models: an AbstractViewModel of one axis.</summary>
    public abstract class BaseViewModel : AbstractViewModel
    {
        protected BaseViewModel() { }

        protected BaseViewModel(DriveAxis axis) : base(axis) { }
    }
}
