/*
 * Wait window that closes itself when its WaitDialogViewModel raises RequestClose, hooked up in a
 * Loaded handler.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for WaitDialog.xaml
    /// </summary>
    public partial class WaitDialog : Window
    {
        public WaitDialog()
        {
            this.InitializeComponent();
        }

        private void BusyBar_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribing here lets the view model close the window by raising RequestClose; any
            // other DataContext type is ignored.
            var dialog = this.DataContext as Valrolor.DriveManager.ViewModel.Utilities.WaitDialogViewModel;
            if (null != dialog)
            {
                dialog.RequestClose += delegate { this.Close(); };
            }
        }
    }
}
