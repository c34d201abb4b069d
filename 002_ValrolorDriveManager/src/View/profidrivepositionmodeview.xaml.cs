/*
 * Operating-mode panel user control. Its constructor builds the visual tree from XAML, and the
 * class holds no other code.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows;
    using System.Windows.Controls;
    using Valrolor.DriveManager.ViewModel;

    /// <summary>
    /// Interaction logic for ProfiDrivePositionModeView
    /// </summary>
    public partial class ProfiDrivePositionModeView : UserControl
    {
        public ProfiDrivePositionModeView()
        {
            this.InitializeComponent();
        }
    }
}
