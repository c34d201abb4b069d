/*
 * Code-behind of the velocity tuning dialog that VelocityLoopViewModel opens through the dialog service; OK closes it with a true result, which makes the caller take the tuned gains, and Cancel (IsCancel) closes it with false.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View.VelocityLoop
{
    public partial class TuningView : Window
    {
        public TuningView()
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
