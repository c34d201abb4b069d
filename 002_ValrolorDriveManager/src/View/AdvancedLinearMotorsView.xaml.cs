/*
 * Modal dialog for advanced linear motor settings that reports how it was left through
 * DialogResult: the OK button returns true, while the Close command returns false.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for AdvancedLinearMotorsView.xaml
    /// </summary>
    public partial class AdvancedLinearMotorsView : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AdvancedLinearMotorsView"/> class.
        /// </summary>
        public AdvancedLinearMotorsView()
        {
            this.InitializeComponent();

            // Routes ApplicationCommands.Close raised from within the window to CloseWindow, so
            // that path also closes with a false result.
            CommandBinding cb = new CommandBinding(ApplicationCommands.Close);
            cb.Executed += new ExecutedRoutedEventHandler(this.CloseWindow);
            this.CommandBindings.Add(cb);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
