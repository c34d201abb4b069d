/*
 * Modal dialog for datum shift settings whose result tells the caller how it ended. The OK button
 * returns true, and the Close command returns false.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
namespace Valrolor.DriveManager.View.SelectTransducerType
{
    /// <summary>
    /// Interaction logic for DatumShiftConfigView.xaml
    /// </summary>
    public partial class DatumShiftConfigView : Window
    {

        public DatumShiftConfigView()
        {
            InitializeComponent();
            // Any element inside the window that raises the Close command reaches CloseWindow
            // through this binding. Setting DialogResult there requires the window to be opened
            // with ShowDialog.
            CommandBinding closeCommand = new CommandBinding(ApplicationCommands.Close);
            closeCommand.Executed += new ExecutedRoutedEventHandler(CloseWindow);
            this.CommandBindings.Add(closeCommand);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
