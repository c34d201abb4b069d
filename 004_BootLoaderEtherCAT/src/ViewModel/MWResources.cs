/*
 * Wraps the localized strings for the exit confirmation and the footer buttons, plus the Windows
 * Forms product version, as instance properties; callers such as the exit check create an instance
 * and read them.
 */
using BootLoaderEtherCAT.Resources;

namespace BootLoaderEtherCAT.ViewModel
{
    public class MWResources
    {
        // main window resources

        #region UIStrings

        public string RDlgShowSureToExitText { get { return UIStrings.DlgShowSureToExitText; } }
        public string RDlgShowSureToExitTitle { get { return UIStrings.DlgShowSureToExitTitle; } }

        // Footer Buttons
        public string getBtnFinish { get { return UIStrings.buttonFinish; } }
        public string getBtnNext { get { return UIStrings.buttonNext; } }

        // Update version status
        public string getProductVersion { get { return System.Windows.Forms.Application.ProductVersion; } }
        #endregion UIStrings

    }
}
