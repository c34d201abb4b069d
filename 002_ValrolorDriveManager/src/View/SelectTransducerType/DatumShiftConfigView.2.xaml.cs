/*
 * Dialog code-behind with two exits that both set DialogResult: btnOk_Click reports true, and the
 * Close command, bound in the constructor, reports false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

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
            // Routes ApplicationCommands.Close from any element in this window to CloseWindow,
            // which takes RoutedEventArgs, the base of ExecutedRoutedEventArgs.
            CommandBinding closeBind = new CommandBinding(ApplicationCommands.Close);
            closeBind.Executed += new ExecutedRoutedEventHandler(this.CloseWindow);
            CommandBindings.Add(closeBind);
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            // An explicit false makes ShowDialog return false on this path; both assignments throw
            // if the window was not shown modally.
            this.DialogResult = false;
            this.Close();
        }
    }
}
