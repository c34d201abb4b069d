/*
 * A dialog window that creates its own view model as its data context and closes in three ways: OK
 * returns true, CloseWindow returns false, and the close button leaves the result unset.
 */
using Valrolor.DriveManager.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    public partial class PassWordManagerView : Window
    {
        PassWordManagerViewModel passWordManagerViewModel;

        public PassWordManagerView()
        {
            InitializeComponent();

            // Each window gets a fresh view model, so no state carries over between separate
            // openings of the dialog.
            passWordManagerViewModel = new PassWordManagerViewModel();
            this.DataContext = passWordManagerViewModel;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult stays unset here, so ShowDialog returns false, just as with
            // CloseWindow.
            Close();
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

    }
}
