/*
 * Modal dialog for SD card settings. The constructor binds ApplicationCommands.Close to
 * CloseWindow, which closes with DialogResult false, while the OK button closes with true.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for SDCardView.xaml
    /// </summary>
    public partial class SDCardView : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SDCardView"/> class.
        /// </summary>
        public SDCardView()
        {
            this.InitializeComponent();

            CommandBinding cb = new CommandBinding(ApplicationCommands.Close);
            cb.Executed += new ExecutedRoutedEventHandler(this.CloseWindow);
            this.CommandBindings.Add(cb);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Also reached through the Close command; the false result lets the ShowDialog caller tell
        /// this path apart from OK.
        /// </summary>
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
