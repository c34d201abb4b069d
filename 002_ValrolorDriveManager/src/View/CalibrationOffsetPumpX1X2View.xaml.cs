/*
 * Accept-or-dismiss dialog: OK sets DialogResult to true before closing, and the window-level
 * binding for ApplicationCommands.Close routes that command to CloseWindow, which closes without
 * touching DialogResult.
 */
namespace Valrolor.DriveManager.View
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    /// <summary>
    /// Interakční logika pro CalibrationOffsetPumpX1X2View.xaml
    /// </summary>
    public partial class CalibrationOffsetPumpX1X2View : Window
    {
        public CalibrationOffsetPumpX1X2View()
        {
            this.InitializeComponent();
            var cmb = new CommandBinding(ApplicationCommands.Close);
            // CloseWindow takes RoutedEventArgs, and ExecutedRoutedEventHandler accepts it because
            // ExecutedRoutedEventArgs derives from RoutedEventArgs.
            cmb.Executed += new ExecutedRoutedEventHandler(this.CloseWindow);
            this.CommandBindings.Add(cmb);
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
        private void CloseWindow(Object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
