/*
 * Dialog accepted through its OK handler, which sets DialogResult to true and closes; the Close
 * command, bound to CloseWindow in the constructor, closes it without assigning DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for LutEMView.xaml
    /// </summary>
    public partial class LutEMView : Window
    {
        public LutEMView()
        {
            InitializeComponent();

            var cmb = new CommandBinding(ApplicationCommands.Close);
            cmb.Executed += new ExecutedRoutedEventHandler(CloseWindow);
            CommandBindings.Add(cmb);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Only valid while the window is shown modally with ShowDialog; WPF throws otherwise.
            DialogResult = true;
            Close();
        }

        private void CloseWindow(Object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
