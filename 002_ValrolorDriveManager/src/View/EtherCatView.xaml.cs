/*
 * Code-behind for the EtherCAT view; it only loads its XAML.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows.Controls;

    public partial class EtherCATView : UserControl
    {
        public EtherCATView()
        {
            InitializeComponent();
        }
    }
}
