/*
 * Code-behind for the velocity loop view; it only loads its XAML.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows.Controls;

    public partial class VelocityLoopView : UserControl
    {
        public VelocityLoopView()
        {
            InitializeComponent();
        }
    }
}
