/*
 * Modal dialog for choosing the axis to monitor. OK only closes it once an axis has been entered,
 * and the Close command closes it without a positive result.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Valrolor.DriveManager.ViewModel;

    public partial class MonitorSelectDialog : Window
    {
        public MonitorSelectDialog()
        {
            InitializeComponent();

            // Routes ApplicationCommands.Close, for example from a button in the XAML, to
            // CloseWindow.
            CommandBinding cb = new CommandBinding(ApplicationCommands.Close);
            cb.Executed += CloseWindow;
            this.CommandBindings.Add(cb);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // An empty axis text keeps the dialog open and gives no feedback.
            if (this.cboAxis.Text != string.Empty)
            {
                DialogResult = true;
                Close();
            }
        }

        /// <summary>
        /// DialogResult is never set here, so ShowDialog returns false.
        /// </summary>
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
