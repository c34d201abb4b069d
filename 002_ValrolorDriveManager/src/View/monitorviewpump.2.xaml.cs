using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for MonitorViewPump.xaml
    /// </summary>
    public partial class MonitorViewPump : UserControl
    {
        public MonitorViewPump()
        {
            InitializeComponent();
        }

    }
}
