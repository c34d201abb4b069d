/*
 * A dialog window whose OK button returns true to the caller, and whose standard Close command,
 * bound in the constructor, closes it without setting a result.
 */
using System.Windows;

namespace Valrolor.DriveManager.View
{
    public partial class ESCRegisterView : Window
    {
        public ESCRegisterView()
        {
            InitializeComponent();

            // This binding routes any ApplicationCommands.Close raised inside the window to
            // CloseWindow; since DialogResult stays unset there, ShowDialog returns false.
            var closeCommand = new System.Windows.Input.CommandBinding(System.Windows.Input.ApplicationCommands.Close);
            closeCommand.Executed += CloseWindow;
            CommandBindings.Add(closeCommand);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult is only valid when the window was opened with ShowDialog.
            DialogResult = true;
            Close();
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
