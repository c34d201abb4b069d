/*
 * Progress window that, once loaded, listens for its view model's RequestClose so the running task
 * can close it, and closes with a true result when the user confirms.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for ProgressDialog.xaml
    /// </summary>
    public partial class ProgressDialog : Window
    {
        public ProgressDialog()
        {   
            this.InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The DataContext must be set before Loaded fires; otherwise the cast yields null and
            // the window never closes on request.
            var dialog = this.DataContext as Valrolor.DriveManager.ViewModel.Utilities.ProgressDialogViewModel;
            if (null != dialog)
            {
                dialog.RequestClose += delegate { this.Close(); };
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
    }
}
