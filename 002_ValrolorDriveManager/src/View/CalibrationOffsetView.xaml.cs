/*
 * Code-behind for a calibration confirmation dialog. OK sets a true result before closing. The
 * Close command only closes the window, so a ShowDialog caller receives false.
 */
using System.Windows;
using System.Windows.Input;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    ///     Interaction logic for CalibrationOffsetView.xaml
    /// </summary>
    public partial class CalibrationOffsetView
    {
        #region Constructors

        public CalibrationOffsetView()
        {
            InitializeComponent();

            // Trigger window close event by pressing ESC
            CommandBinding commandBinding = new CommandBinding(ApplicationCommands.Close);
            commandBinding.Executed += CloseWindow;
            CommandBindings.Add(commandBinding);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The caller's ShowDialog returns this value, which tells it the user confirmed the
            // calibration settings.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// DialogResult stays unset here, and ShowDialog reports an unset result as false.
        /// </summary>
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion
    }
}
