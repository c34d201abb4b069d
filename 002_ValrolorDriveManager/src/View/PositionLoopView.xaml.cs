/*
 * Code-behind for the position loop view; it only loads its XAML.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows.Controls;

    public partial class PositionLoopView : UserControl
    {
        public PositionLoopView()
        {
            InitializeComponent();
        }
    }
}
