/*
 * Modal dialog for entering a dotted address across boxes IP_0 to IP_3, where a period advances to
 * the next box, OK accepts and the routed Close command cancels.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Valrolor.DriveManager.View
{
    public partial class EoEIPView : Window
    {
        public EoEIPView ()
        {
            InitializeComponent();

            CommandBinding closeCommandBinding = new CommandBinding(ApplicationCommands.Close);
            closeCommandBinding.Executed += new ExecutedRoutedEventHandler(CloseWindow);
            CommandBindings.Add(closeCommandBinding);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
        
        private void KeyDownCombination(object sender, KeyEventArgs e)
        {
            // Main and keypad period keys both count; marking them handled keeps the dot out of
            // the box.
            if (e.Key == Key.OemPeriod || e.Key == Key.Decimal)
            {
                e.Handled = true;
                // Example: 192 then a period in IP_0 lands focus in IP_1; from IP_3 the key is
                // swallowed and focus stays.
                if (IP_0.IsFocused)
                {
                    this.IP_1.Focus();
                }
                else
                {
                    if (IP_1.IsFocused)
                    {
                        this.IP_2.Focus();
                    }
                    else
                    {
                        if (IP_2.IsFocused)
                        {
                            this.IP_3.Focus();
                        }
                    }
                }
            }
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
