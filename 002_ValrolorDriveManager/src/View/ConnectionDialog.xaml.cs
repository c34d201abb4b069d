/*
 * Modal connection dialog that reports OK as true. The Close command shuts the window without
 * setting a result.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows;
    using System.Windows.Input;

    public partial class ConnectionDialog : Window
    {
        public ConnectionDialog()
        {
            InitializeComponent();

            // Lets ApplicationCommands.Close close the window through CloseWindow.
            CommandBinding cb = new CommandBinding(ApplicationCommands.Close);
            cb.Executed += CloseWindow;
            this.CommandBindings.Add(cb);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Assigning DialogResult only works on a window opened with ShowDialog; otherwise it
            // throws InvalidOperationException.
            DialogResult = true;
            Close();
        }
         
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
