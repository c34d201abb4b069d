/*
 * Code-behind for the fault display view; it only loads its XAML.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows.Controls;

    public partial class FaultDisplayView : UserControl
    {
        public FaultDisplayView()
        {
            InitializeComponent();
        }
    }
}
