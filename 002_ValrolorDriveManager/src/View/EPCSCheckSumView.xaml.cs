/*
 * Code-behind for a checksum confirmation dialog. OK closes it with a true result, and Esc or the
 * Close command closes it with false. The caller uses that result to decide whether to go ahead.
 */
using System.Windows;
using System.Windows.Input;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for EPCSCheckSumView.xaml
    /// </summary>
    public partial class EPCSCheckSumView
    {
        public EPCSCheckSumView()
        {
            InitializeComponent();

            // Trigger window close event by pressing ESC
            CommandBinding commandBinding = new CommandBinding(ApplicationCommands.Close);
            commandBinding.Executed += CloseWindow;
            CommandBindings.Add(commandBinding);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            // Setting false, rather than leaving the result unset, makes Esc mean cancel to the
            // caller.
            DialogResult = false;
            Close();
        }
    }
}
