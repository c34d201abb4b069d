/*
 * Window for inspecting controller registers. OK closes it with DialogResult true, and the Close
 * command bound in the constructor closes it without setting any result.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using VM = Valrolor.DriveManager.ViewModel;

    /// <summary>
    /// Interaction logic for ESCRegisterView.xaml
    /// </summary>
    public partial class ESCRegisterView : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ESCRegisterView"/> class.
        /// </summary>
        public ESCRegisterView()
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
        /// Unlike OK, this leaves DialogResult untouched, so a ShowDialog caller gets whatever
        /// result was set before the window closed.
        /// </summary>
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
