/*
 * Code-behind for the program information window. Its constructor binds the standard Close
 * command, which Esc can raise, to a handler that closes the window.
 */
using System.Windows;
using System.Windows.Input;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    ///     Interaction logic for AppAboutView.xaml
    /// </summary>
    public partial class AppAboutView
    {
        #region Constructors

        public AppAboutView()
        {
            InitializeComponent();

            // Trigger window close event by pressing ESC
            CommandBinding commandBinding = new CommandBinding(ApplicationCommands.Close);
            commandBinding.Executed += CloseWindow;
            // Registering the binding on the window itself lets a Close command raised by any
            // element inside the window reach CloseWindow.
            CommandBindings.Add(commandBinding);
        }

        private void CloseWindow(object sender, RoutedEventArgs e) 
        {
            Close();
        }

        #endregion
    }
}
