/*
 * Dialog window that returns a true dialog result from its Ok handler, and closes without setting
 * one when the standard Close command runs.
 */
using System.Windows;
using System.Windows.Input;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for CalibrationOffsetPumpX1X2View.xaml
    /// </summary>
    public partial class CalibrationOffsetPumpX1X2View : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CalibrationOffsetPumpX1X2View()
        {
            InitializeComponent();

            // A window does not act on ApplicationCommands.Close by itself, so this binding routes
            // that command to CloseWindow.
            CommandBinding cb = new CommandBinding(ApplicationCommands.Close);


            cb.Executed += CloseWindow;

            CommandBindings.Add(cb);
        }

        void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void CloseWindow(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }
    }
}
