/*
 * Window for drive identification that closes through its Exit button without setting
 * DialogResult.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for IdentificationDialog.xaml
    /// </summary>
    public partial class IdentificationDialog : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IdentificationDialog"/> class.
        /// </summary>
        public IdentificationDialog()
        {
            this.InitializeComponent();
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Forwards to the base class unchanged, so the Closing event still fires and its handlers
        /// can still cancel through e.Cancel.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
        }
    }
}
