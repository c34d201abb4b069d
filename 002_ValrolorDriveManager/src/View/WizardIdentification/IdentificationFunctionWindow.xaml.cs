/*
 * Code-behind for a wizard window that shows a content area with Cancel, Finish and Next buttons.
 */
using System.Windows;
using Valrolor.DriveManager.ViewModel.WizardIdentification;
using log4net;
using Valrolor.DriveManager.ViewModel;
namespace Valrolor.DriveManager.View.WizardIdentification
{
    public partial class IdentificationFunctionWindow : Window
    {
        private IdentificationFunctionViewModel mainWindowViewModel;

        public IdentificationFunctionWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The markup wires both the Cancel and the Finish button to this handler, so either one
        /// only closes the window.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Gives the drive back the settings the first page changed for the identification.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            mainWindowViewModel = DataContext as IdentificationFunctionViewModel;
            if (mainWindowViewModel != null)
            {
                mainWindowViewModel.RecoverParameters();
            }
            base.OnClosing(e);
        }
    }
}
