/*
 * Code-behind for a window that reports acceptance through its OK button and closes on the routed
 * Close command.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for @LUTView.
    /// </summary>
    public partial class LUTView : Window
    {
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public LUTView()
        {
            // initialize component.
            this.InitializeComponent();
  
            CommandBinding myBinding = new CommandBinding(ApplicationCommands.Close);

            // The Close command path calls Close without touching DialogResult, so a ShowDialog
            // caller gets false in that case, unlike with the OK button.
            myBinding.Executed += new ExecutedRoutedEventHandler(this.CloseWindow);

            this.CommandBindings.Add(myBinding);
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    } // class
} // namespace
