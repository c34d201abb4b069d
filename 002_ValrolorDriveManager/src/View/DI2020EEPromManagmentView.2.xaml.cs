/*
 * Dialog window that closes with a true result from its Ok handler, or with no result set through
 * the bound Close command.
 */
using System.Windows;
using System.Windows.Input;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for DI2020EEPRomManagmentView.xaml
    /// </summary>
    public partial class DI2020EEPRomManagmentView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DI2020EEPRomManagmentView()
        {
            InitializeComponent();

            CommandBinding cb = new CommandBinding(ApplicationCommands.Close);


            cb.Executed += CloseWindow;

            // The binding is added after InitializeComponent, so Close commands raised within the
            // loaded content bubble up and reach CloseWindow.
            CommandBindings.Add(cb);
        }

        void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void CloseWindow(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }
    }
}
