/*
 * Code-behind for a brake confirmation dialog. OK closes it with a true result, and Esc or the
 * Close command closes it with false, so the caller can tell which one the user chose.
 */
using Valrolor.DriveManager.ViewModel;
using System.Windows;
using System.Windows.Input;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for BrakeView.xaml
    /// </summary>
    public partial class BrakeView
    {
        public BrakeView()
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
            // Setting false explicitly makes a ShowDialog caller see a cancel whenever Esc or the
            // Close command closes the dialog.
            DialogResult = false;
            Close();
        }
    }
 }
