/*
 * Code-behind for the information view; it only loads its XAML.
 */
namespace Valrolor.DriveManager.View
{

    using System.Windows.Controls;

    public partial class InfoView : UserControl
    {
        public InfoView()
        {
            InitializeComponent();
        }
    }
}
