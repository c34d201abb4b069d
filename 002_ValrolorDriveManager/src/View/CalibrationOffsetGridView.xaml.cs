/*
 * Code-behind for a modal dialog with the same close behaviour: the routed Close command dismisses
 * it, and the OK handler reports acceptance.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    public partial class CalibrationOffsetGridView : Window
    {
        public CalibrationOffsetGridView ()
        {
            InitializeComponent();

            // Handles routed Close commands; a dialog closed this way returns false from
            // ShowDialog.
            var closeCommandBinding = new System.Windows.Input.CommandBinding(
                System.Windows.Input.ApplicationCommands.Close);

            closeCommandBinding.Executed +=
                new System.Windows.Input.ExecutedRoutedEventHandler(CloseWindow);

            CommandBindings.Add(closeCommandBinding);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting this throws unless the window was opened with ShowDialog.
            this.DialogResult = true;
            this.Close();
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
