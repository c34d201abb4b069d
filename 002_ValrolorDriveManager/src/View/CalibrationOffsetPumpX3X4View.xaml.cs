/*
 * Dialog that reports acceptance through DialogResult: the OK handler sets it to true and closes,
 * while ApplicationCommands.Close, bound in the constructor, closes the window without setting a
 * result.
 */
namespace Valrolor.DriveManager.View
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    /// <summary>
    /// Interakční logika pro CalibrationOffsetPumpX3X4View.xaml
    /// </summary>
    public partial class CalibrationOffsetPumpX3X4View : Window
    {
        public CalibrationOffsetPumpX3X4View()
        {
            this.InitializeComponent();
            var cmb = new CommandBinding(ApplicationCommands.Close);
            cmb.Executed += new ExecutedRoutedEventHandler(this.CloseWindow);
            this.CommandBindings.Add(cmb);
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // WPF throws InvalidOperationException here unless the window was opened with
            // ShowDialog.
            this.DialogResult = true;
            this.Close();
        }
        private void CloseWindow(Object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
