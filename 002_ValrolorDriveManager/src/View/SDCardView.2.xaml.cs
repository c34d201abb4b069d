/*
 * A dialog window whose OK button returns true, while the standard Close command, bound in the
 * constructor, closes it through CloseWindow with a false result.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    public partial class SDCardView : Window
    {
        public SDCardView()
        {
            InitializeComponent();

            // Any ApplicationCommands.Close raised from an element in the window, such as a button
            // bound to that command, reaches CloseWindow through this binding.
            var closeCommand = new System.Windows.Input.CommandBinding(System.Windows.Input.ApplicationCommands.Close);
            closeCommand.Executed += CloseWindow;
            CommandBindings.Add(closeCommand);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            // This assignment throws InvalidOperationException unless the window was opened with
            // ShowDialog.
            DialogResult = false;
            Close();
        }
    }
}
