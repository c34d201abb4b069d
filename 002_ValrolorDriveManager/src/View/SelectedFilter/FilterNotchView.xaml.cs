/*
 * Window for notch filter settings that closes through the routed Close command. The markup's
 * Close button raises that command, and the constructor's binding routes it to CloseWindow.
 */
using System.Windows;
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
            // Without this binding the Close command has no handler, so the Close button stays
            // disabled.
            CommandBinding closeCommand = new CommandBinding(ApplicationCommands.Close);
            closeCommand.Executed += new ExecutedRoutedEventHandler(CloseWindow);
            this.CommandBindings.Add(closeCommand);
        }

        /// <summary>
        /// Close the window.
        /// </summary>
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
