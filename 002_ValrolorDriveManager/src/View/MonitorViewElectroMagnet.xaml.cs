/*
 * Monitor panel with no code-behind behaviour; the constructor only builds the XAML content with
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>View for monitor tab with monitoring IO of electromagnet drive</summary>
    public partial class MonitorViewElectroMagnet : UserControl
    {
        /// <summary>Constructor</summary>
        public MonitorViewElectroMagnet()
        {
            InitializeComponent();
        }
    }
}
