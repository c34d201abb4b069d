/*
 * Code-behind for a modal dialog that confirms with OK, closes on the Close routed command, and
 * receives binding target-update notifications without acting on them.
 */
using Valrolor.DriveManager.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Valrolor.DriveManager.View
{
    public partial class EncoderNameplateView : Window
    {
        #region === Constructor ===

        public EncoderNameplateView()
        {
            InitializeComponent();
            var close1 = new CommandBinding(ApplicationCommands.Close);
            close1.Executed += new ExecutedRoutedEventHandler(CloseWindow);
            this.CommandBindings.Add(close1);
        }

        #endregion

        #region === Events ===

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The window must have been shown with ShowDialog, and setting this makes that call
            // return true.
            this.DialogResult = true;
            this.Close();
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// TargetUpdated fires only for bindings with NotifyOnTargetUpdated set; the empty body
        /// leaves each update as it is.
        /// </summary>
        private void OnTargetUpdated(object sender, DataTransferEventArgs args)
        {
        }

        #endregion
    }
}
