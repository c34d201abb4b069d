/*
 * A modal dialog whose two exit paths both set DialogResult, true from the OK button and false
 * from the Close command, so the caller of ShowDialog can tell acceptance from cancel.
 */
using System.Windows;
using System.Windows.Input;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for @MarkerPositionView.
    /// </summary>
    public partial class MarkerPositionView : Window
    {
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public MarkerPositionView()
        {
            // initialize component.
            this.InitializeComponent();
  
            CommandBinding myBinding = new CommandBinding(ApplicationCommands.Close);

            myBinding.Executed += new ExecutedRoutedEventHandler(this.CloseWindow);

            this.CommandBindings.Add(myBinding);
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            // Set explicitly before closing, and this assignment requires the window to have been
            // shown with ShowDialog.
            this.DialogResult = false;
            this.Close();
        }
    } // class
} // namespace
