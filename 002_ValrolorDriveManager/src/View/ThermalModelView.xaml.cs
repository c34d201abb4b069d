/*
 * Modal dialog for thermal model settings. OK closes it with DialogResult true, and the Close
 * command bound in the constructor closes it with false, so the caller can tell the two apart.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for ThermalModelView.xaml
    /// </summary>
    public partial class ThermalModelView : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ThermalModelView"/> class.
        /// </summary>
        public ThermalModelView()
        {
            this.InitializeComponent();

            CommandBinding cb = new CommandBinding(ApplicationCommands.Close);
            cb.Executed += new ExecutedRoutedEventHandler(this.CloseWindow);
            this.CommandBindings.Add(cb);
        }

        /// <summary>
        /// Setting DialogResult requires the window to have been opened with ShowDialog; otherwise
        /// WPF throws.
        /// </summary>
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
