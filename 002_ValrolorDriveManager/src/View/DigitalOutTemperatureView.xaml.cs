/*
 * Modal dialog code-behind: the routed Close command closes it unaccepted, while the OK handler
 * sets an accepted result first.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    public partial class DigitalOutTemperatureView : Window
    {
        public DigitalOutTemperatureView ()
        {
            InitializeComponent();

            // Routes ApplicationCommands.Close to CloseWindow, so ShowDialog returns false on that
            // path.
            var closeCommandBinding = new System.Windows.Input.CommandBinding(
                System.Windows.Input.ApplicationCommands.Close);

            closeCommandBinding.Executed +=
                new System.Windows.Input.ExecutedRoutedEventHandler(CloseWindow);

            CommandBindings.Add(closeCommandBinding);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Throws if the window was not shown modally; otherwise ShowDialog returns true.
            this.DialogResult = true;
            this.Close();
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
