/*
 * Dialog code-behind where OK yields DialogResult true and the routed Close command yields false
 * before the window closes, giving the caller of ShowDialog a yes-or-no outcome.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for ThermalModelView.xaml
    /// </summary>
    public partial class ThermalModelView : Window
    {
        public ThermalModelView()
        {
            InitializeComponent();
            CommandBinding closeBinding = new CommandBinding(ApplicationCommands.Close);
            closeBinding.Executed += CloseWindow;
            CommandBindings.Add(closeBinding);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Handles the Close command registered in the constructor, marking the dialog as
        /// cancelled.
        /// </summary>
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
