/*
 * Tuning window whose only behaviour is closing when it receives the routed Close command; no
 * result is set, so ShowDialog returns false.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    public partial class PumpTuningView : Window
    {
        public PumpTuningView ()
        {
            InitializeComponent();

            // Without this binding the routed Close command would find no handler in this window.
            var closeCommandBinding = new System.Windows.Input.CommandBinding(
                System.Windows.Input.ApplicationCommands.Close);

            closeCommandBinding.Executed +=
                new System.Windows.Input.ExecutedRoutedEventHandler(CloseWindow);

            CommandBindings.Add(closeCommandBinding);
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
