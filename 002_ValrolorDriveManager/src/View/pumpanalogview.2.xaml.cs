using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for PumpAnalogView.xaml
    /// </summary>
    public partial class PumpAnalogView : UserControl
    {
        public PumpAnalogView()
        {
            InitializeComponent();
        }
    }
}
