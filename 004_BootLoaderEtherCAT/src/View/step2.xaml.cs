/*
 * Code-behind of wizard page step2; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace BootLoaderEtherCAT.View
{
    public partial class step2 : UserControl
    {
        public step2()
        {
            InitializeComponent();
        }
    }
}
