/*
 * Window code-behind that only closes itself: ApplicationCommands.Close, bound in the constructor,
 * calls CloseWindow, and DialogResult stays unset.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Valrolor.DriveManager.View.SelectedFilter
{
    /// <summary>
    /// Interaction logic for FilterView.xaml
    /// </summary>
    public partial class FilterView : Window
    {
        public FilterView()
        {
            InitializeComponent();
            // Command routing sends a Close raised by any element inside this window to
            // CloseWindow, whose RoutedEventArgs parameter accepts ExecutedRoutedEventArgs.
            CommandBinding closeBind = new CommandBinding(ApplicationCommands.Close);
            closeBind.Executed += new ExecutedRoutedEventHandler(this.CloseWindow);
            CommandBindings.Add(closeBind);
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
