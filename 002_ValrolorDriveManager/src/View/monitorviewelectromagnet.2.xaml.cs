/*
 * WPF user control code-behind whose constructor loads the XAML-defined layout and adds no other
 * behavior.
 */
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for MonitorViewElectroMagnet.xaml
    /// </summary>
    public partial class MonitorViewElectroMagnet : UserControl
    {
        public MonitorViewElectroMagnet()
        {
            InitializeComponent();
        }

    }
}
