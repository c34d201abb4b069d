/*
 * Modal window that shows a data grid, an error text and a chart side by side. The OK button ends
 * it with a true result, while the Close command closes it without setting a result.
 */
using System.Windows;
using System.Windows.Input;

namespace Valrolor.DriveManager.View.OperationModes
{
    /// <summary>
    /// Interaction logic for PowerCurveView.xaml
    /// </summary>
    public partial class PowerCurveView : Window
    {
        public PowerCurveView()
        {
            InitializeComponent();
            CommandBinding closeCommand = new CommandBinding(ApplicationCommands.Close);
            closeCommand.Executed += new ExecutedRoutedEventHandler(CloseWindow);
            this.CommandBindings.Add(closeCommand);
        }
        /// <summary>
        /// Setting DialogResult works only when the window was opened with ShowDialog; otherwise
        /// WPF throws InvalidOperationException.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Close the window.
        /// </summary>
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
