/*
 * Code-behind for a modal dialog with four address boxes, IP_0 to IP_3, where typing a period
 * jumps to the next box so an address can be typed in dotted form. OK confirms and the Close
 * command dismisses.
 */
using System.Windows;
using System.Windows.Input;

namespace Valrolor.DriveManager.View
{
    public partial class EoEIPView : Window
    {
        #region === Constructor ===

        public EoEIPView()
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
            this.DialogResult = true;
            this.Close();
        }

        private void KeyDownCombination(object sender, KeyEventArgs e)
        {
            // Both the main-keyboard period and the keypad decimal key act as the separator.
            // Marking the key handled keeps the dot out of the text, so in IP_3 the dot is dropped
            // and focus stays put.
            if (e.Key == Key.OemPeriod || e.Key == Key.Decimal)
            {
                e.Handled = true;
                if (IP_0.IsFocused)
                {
                    this.IP_1.Focus();
                }
                else if (IP_1.IsFocused)
                {
                    this.IP_2.Focus();
                }
                else if (IP_2.IsFocused)
                {
                    this.IP_3.Focus();
                }
            }
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion
    }
}
