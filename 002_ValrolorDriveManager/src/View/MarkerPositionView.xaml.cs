/*
 * Dialog that sets an explicit result on both exits it handles: OK sets DialogResult to true and
 * closes, and the Close command, bound in the constructor, sets it to false first.
 */
using System;
using System.Windows;
using System.Windows.Input;
namespace Valrolor.DriveManager.View
{
    /// <summary>XAML code view</summary>
    public partial class MarkerPositionView : Window
    {
        public MarkerPositionView()
        {
            InitializeComponent();
            var cmb = new CommandBinding(ApplicationCommands.Close);
            cmb.Executed += new ExecutedRoutedEventHandler(CloseWindow);
            CommandBindings.Add(cmb);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Requires the window to have been shown with ShowDialog; otherwise WPF throws
            // InvalidOperationException.
            DialogResult = true;
            Close();
        }

        private void CloseWindow(Object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
