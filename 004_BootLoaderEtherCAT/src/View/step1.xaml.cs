/*
 * Code-behind of wizard page step1; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace BootLoaderEtherCAT.View
{
    public partial class step1 : UserControl
    {
        public step1()
        {
            InitializeComponent();
        }
    }
}
