/*
 * Second page of the identification wizard. It carries the wizard's shared view model and axis on
 * from the first page to the third; the page itself has nothing to fill in, so it is always valid.
 */
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel.WizardIdentification
{
    class step2ViewModel : WizardViewModelBase
    {
        private step1ViewModel vm1;
        private DriveAxis axis;
        public IdentificationFunctionViewModel identificationFunctionViewModel;

        public step2ViewModel(step1ViewModel vm1)
        {
            this.vm1 = vm1;
            this.identificationFunctionViewModel = vm1.identificationFunctionViewModel;
            this.axis = vm1.identificationFunctionViewModel.axis;
            this.Axis = vm1.identificationFunctionViewModel.axis;
        }

        #region WizardViewModelBase Members

        internal override bool IsValid()
        {
            return true;
        }

        #endregion
    }
}
