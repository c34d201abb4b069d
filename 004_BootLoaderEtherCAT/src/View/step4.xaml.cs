/*
 * Code-behind of wizard page step4; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace BootLoaderEtherCAT.View
{
    public partial class step4 : UserControl
    {
        public step4()
        {
            InitializeComponent();
        }
    }
}
