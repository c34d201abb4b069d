/*
 * Dialog that assigns its result on both exits it handles: OK sets DialogResult to true, and the
 * bound Close command sets it to false before closing.
 */
using System;
using System.Windows;
using System.Windows.Input;
namespace Valrolor.DriveManager.View
{
    public partial class EnergyManagementView : Window
    {
        public EnergyManagementView()
        {
            InitializeComponent();

            var cmb = new CommandBinding(ApplicationCommands.Close);
            cmb.Executed += new ExecutedRoutedEventHandler(CloseWindow);
            CommandBindings.Add(cmb);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void CloseWindow(Object sender, RoutedEventArgs e)
        {
            // An explicit false lets the caller tell a dismissal from an acceptance.
            DialogResult = false;
            Close();
        }
    }
}
