/*
 * Code-behind for the motion task view; it only loads its XAML.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows.Controls;

    public partial class MotionTaskView : UserControl
    {
        public MotionTaskView()
        {
            InitializeComponent();
        }
    }
}
