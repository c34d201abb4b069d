using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for OffTorqueView.xaml
    /// </summary>
    public partial class OffTorqueView : UserControl
    {
        public OffTorqueView()
        {
            InitializeComponent();
        }
    }
}
