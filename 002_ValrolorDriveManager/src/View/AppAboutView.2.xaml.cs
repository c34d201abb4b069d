/*
 * Shows the about window and lets the standard Close command, from any control or gesture inside
 * it, shut the window.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for @AppAboutView
    /// </summary>
    public partial class AppAboutView : Window
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public AppAboutView()
        {
            // initialize component.
            this.InitializeComponent();
  
            // The binding sits on the window itself, so Close commands raised from any child
            // element route up to it.
            CommandBinding myBinding = new CommandBinding(ApplicationCommands.Close);

            myBinding.Executed += new ExecutedRoutedEventHandler(this.CloseWindow);

            this.CommandBindings.Add(myBinding);
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    } // class
} // namespace
