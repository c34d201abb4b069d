using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for OffVelocityView.xaml
    /// </summary>
    public partial class OffVelocityView : UserControl
    {
        public OffVelocityView()
        {
            InitializeComponent();
        }
    }
}
