/*
 * Code-behind consisting solely of the constructor, which builds the control's XAML-declared
 * content.
 */
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>View for monitor tab with monitoring IO of pump drive</summary>
    public partial class MonitorViewPump : UserControl
    {
        /// <summary>Constructor</summary>
        public MonitorViewPump()
        {
            InitializeComponent();
        }
    }
}
