/*
 * Dialog window: the OK handler accepts it with DialogResult true, and the Close command dismisses
 * it with no result set.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for the auxOutPositionSetView.xaml screen.
    /// </summary>
    public partial class AuxOutPositionSetView : Window
    {
        public AuxOutPositionSetView()
        {
            this.InitializeComponent();

            // Lets any control issuing the standard Close command close this window.
            var close = new CommandBinding(ApplicationCommands.Close);
            close.Executed += this.CloseWindow;
            this.CommandBindings.Add(close);

        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog then returns true; the Close command path leaves it false.
            this.DialogResult = true;
            this.Close();
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
