/*
 * Password dialog that creates its own view model as its DataContext and closes with a result set
 * by whichever click handler runs.
 */
using System.Windows;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for PassWordManagerView.xaml
    /// </summary>
    public partial class PassWordManagerView : Window
    {
        ViewModel.PassWordManagerViewModel passWordManagerViewModel;

        public PassWordManagerView()
        {
            this.InitializeComponent();

            // Created after InitializeComponent and kept in a field, so each window gets its own
            // view model instance.
            this.passWordManagerViewModel = new ViewModel.PassWordManagerViewModel();
            this.DataContext = this.passWordManagerViewModel;
        }

        /// <summary>
        /// Closes without setting DialogResult, so a ShowDialog caller receives false.
        /// </summary>
        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The window must be opened with ShowDialog, because setting DialogResult on a window
            // shown any other way throws.
            this.DialogResult = true;
            this.Close();
        }

        void CloseWindow(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
