/*
 * Empty control for the current tuning mode. Its constructor only loads markup that declares no
 * content.
 */
using System.Windows.Controls;

namespace Valrolor.DriveManager.View.OperationModes
{
    /// <summary>
    /// Interaction logic for CurrentTuningModeView.xaml
    /// </summary>
    public partial class CurrentTuningModeView : UserControl
    {
        public CurrentTuningModeView()
        {
            InitializeComponent();
        }
    }
}
