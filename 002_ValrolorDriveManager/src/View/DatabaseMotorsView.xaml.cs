/*
 * Modal dialog for picking a motor from the database. OK returns true, and the Close command
 * explicitly returns false.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows;
    using System.Windows.Input;

    public partial class DatabaseMotorsView : Window
    {
        public DatabaseMotorsView()
        {
            InitializeComponent();

            // Binds ApplicationCommands.Close to CloseWindow so a cancel or close control can end
            // the dialog.
            CommandBinding cb = new CommandBinding(ApplicationCommands.Close);
            cb.Executed += CloseWindow;
            this.CommandBindings.Add(cb);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
         
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            // Explicitly reports cancel as false. This needs the window to have been opened with
            // ShowDialog, or the assignment throws.
            DialogResult = false;
            Close();
        }
    }
}
