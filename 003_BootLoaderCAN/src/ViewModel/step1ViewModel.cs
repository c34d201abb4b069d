/*
 * The wizard's first page, the welcome page: it hands the shared connection manager and the
 * wizard view model to the next step and never holds the wizard back.
 */
using Valrolor.IO;

namespace BootLoaderCAN.ViewModel
{
    internal class step1ViewModel : WizardViewModelBase
    {
        public ConnectionManager connectionManager;

        /// <summary>
        /// Main wizard view model, passed on to the later steps.
        /// </summary>
        public BootLoaderViewModel bootLoaderViewModel;

        public step1ViewModel(BootLoaderViewModel bootLoaderViewModel)
        {
            this.bootLoaderViewModel = bootLoaderViewModel;
            connectionManager = bootLoaderViewModel.connectionManager;
        }

        internal override bool IsValid()
        {
            return true;
        }
    }
}
