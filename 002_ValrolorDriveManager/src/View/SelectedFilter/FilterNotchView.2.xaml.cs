/*
 * Window code-behind whose only behaviour is closing: the constructor binds
 * ApplicationCommands.Close to CloseWindow, and no dialog result is ever set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Valrolor.DriveManager.View.SelectedFilter
{
    /// <summary>
    /// Interaction logic for FilterNotchView.xaml
    /// </summary>
    public partial class FilterNotchView : Window
    {
        public FilterNotchView()
        {
            InitializeComponent();
            // Any control inside this window that raises the Close command reaches CloseWindow
            // through this binding, with ExecutedRoutedEventArgs passed as RoutedEventArgs.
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
