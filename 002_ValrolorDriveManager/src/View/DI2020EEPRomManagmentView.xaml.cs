/*
 * Modal dialog with two exits: OK marks it accepted by setting DialogResult to true, and
 * ApplicationCommands.Close, handled through a binding on the window, closes it with DialogResult
 * left unset.
 */
namespace Valrolor.DriveManager.View
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    /// <summary>
    /// Interakční logika pro DI2020EEPRomManagmentView.xaml
    /// </summary>
    public partial class DI2020EEPRomManagmentView : Window
    {
        public DI2020EEPRomManagmentView()
        {
            InitializeComponent();
            var cmb = new CommandBinding(ApplicationCommands.Close);
            cmb.Executed += new ExecutedRoutedEventHandler(this.CloseWindow);
            // Because the binding sits in the window's own CommandBindings, the command is caught
            // when raised from any element inside the window.
            this.CommandBindings.Add(cmb);
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
        private void CloseWindow(Object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
