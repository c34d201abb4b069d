/*
 * Code-behind for a window whose only wiring is the Close routed command, which closes it.
 */
using Valrolor.DriveManager.Model;
using System.Windows;
using System.Windows.Input;

namespace Valrolor.DriveManager.View
{
    public partial class PumpTuningView : Window
    {
        #region === Constructor ===

        public PumpTuningView()
        {
            InitializeComponent();
            var close1 = new CommandBinding(ApplicationCommands.Close);
            close1.Executed += new ExecutedRoutedEventHandler(CloseWindow);
            this.CommandBindings.Add(close1);
        }

        #endregion

        #region === Events ===

        /// <summary>
        /// Nothing here sets DialogResult, so a ShowDialog caller never gets true from this
        /// window's code.
        /// </summary>
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion
    }
}
