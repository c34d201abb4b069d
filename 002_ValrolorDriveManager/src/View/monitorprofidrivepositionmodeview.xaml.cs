/*
 * Code-behind for the position-mode monitor panel. The constructor builds the control tree from
 * XAML, and the class adds no other members.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows;
    using System.Windows.Controls;
    using Valrolor.DriveManager.ViewModel;

    /// <summary>
    /// Interaction logic for MonitorProfiDrivePositionModeView.xaml
    /// </summary>
    public partial class MonitorProfiDrivePositionModeView : UserControl
    {
        public MonitorProfiDrivePositionModeView()
        {
            this.InitializeComponent();
        }
    }
}
