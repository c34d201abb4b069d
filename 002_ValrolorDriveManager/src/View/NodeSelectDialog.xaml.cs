/*
 * Modal dialog for picking a node. OK always accepts, and closing the window any other way yields
 * a non-true result.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows;

    public partial class NodeSelectDialog : Window
    {
        public NodeSelectDialog()
        {
            InitializeComponent();
            
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
