using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for PressureLoopView.xaml
    /// </summary>
    public partial class PressureLoopView : UserControl
    {
        public PressureLoopView()
        {
            InitializeComponent();
        }
    }
}
