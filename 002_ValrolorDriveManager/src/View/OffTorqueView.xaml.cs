/*
 * Panel with only XAML content; the constructor just calls InitializeComponent to build it.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for OffTorqueView.xaml
    /// </summary>
    public partial class OffTorqueView : UserControl
    {
        public OffTorqueView()
        {
            this.InitializeComponent();
        }
    }
}
