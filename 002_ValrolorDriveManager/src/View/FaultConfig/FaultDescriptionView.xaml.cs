/*
 * Dialog code-behind: the button handler accepts through DialogResult, and the Close command,
 * bound in the constructor, shuts the window without a result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Valrolor.DriveManager.View.FaultConfig
{
    /// <summary>
    /// Interaction logic for FaultDescriptionView.xaml
    /// </summary>
    public partial class FaultDescriptionView : Window
    {
        public FaultDescriptionView()
        {
            InitializeComponent();
             // Any element in this window that raises ApplicationCommands.Close runs CloseWindow;
             // ExecutedRoutedEventArgs derives from RoutedEventArgs, so the handler fits.
             CommandBinding closeBind = new CommandBinding(ApplicationCommands.Close);
            closeBind.Executed += new ExecutedRoutedEventHandler(this.CloseWindow);
            CommandBindings.Add(closeBind);
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult is valid only when the window was opened with ShowDialog;
            // otherwise WPF throws InvalidOperationException.
            this.DialogResult = true;
            this.Close();
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
