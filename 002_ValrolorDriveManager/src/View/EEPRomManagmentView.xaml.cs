/*
 * Memory-management dialog that closes on the Close command or a close handler, and reports
 * success through DialogResult when confirmed.
 */
using System.Windows;
using System.Windows.Input;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for EEPRomManagmentView.xaml
    /// </summary>
    public partial class EEPRomManagmentView : Window
    {
        public EEPRomManagmentView()
        {
            this.InitializeComponent();

            // Binding ApplicationCommands.Close lets any control in the window that issues that
            // command close the window through CloseWindow.
            System.Windows.Input.CommandBinding FindCmdBinding = new System.Windows.Input.CommandBinding(ApplicationCommands.Close);
            FindCmdBinding.Executed += CloseWindow;
            CommandBindings.Add(FindCmdBinding);
        }

        void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Closes without a DialogResult, so a modal caller sees false.
        /// </summary>
        void CloseWindow(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
