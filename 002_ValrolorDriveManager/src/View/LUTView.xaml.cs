/*
 * OK sets DialogResult to true and closes the window, whereas the window-level
 * ApplicationCommands.Close binding routes to CloseWindow, which closes it with DialogResult left
 * as it was.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for LUTView.xaml
    /// </summary>
    public partial class LUTView : Window
    {
        public LUTView()
        {
            InitializeComponent();

            // Bound on the window itself so the command routes here from any child element.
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
            Close();
        }
    }
}
