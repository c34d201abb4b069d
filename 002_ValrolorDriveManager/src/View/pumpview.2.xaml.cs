using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for PumpView.xaml
    /// </summary>
    public partial class PumpView : UserControl
    {
        public PumpView()
        {
            InitializeComponent();
        }
    }
}
