/*
 * Code-behind for a dialog where the user types two dotted IP addresses, each split over four
 * boxes, and picks nodes from a tree view. OK closes the dialog with a true result. A period key
 * moves focus from one box to the next.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for NodeEthSelectDialog.xaml
    /// </summary>
    public partial class NodeEthSelectDialog
    {
        //Easy acess to the treeview
        private static TreeView aaTreeView;
        /// <summary>
        /// Each constructor overwrites this, so it returns the tree view of the newest dialog, even
        /// after that dialog has closed.
        /// </summary>
        public static TreeView AATreeView => aaTreeView;

        public NodeEthSelectDialog() 
        {
            InitializeComponent();
            aaTreeView = EthernetNodesTreeView;
        }

        private void btnOk_Click(object sender, System.Windows.RoutedEventArgs e) 
        {
            DialogResult = true;
            Close();
        }

        void KeyDownCombination(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.OemPeriod || e.Key == Key.Decimal)
            {                
                // Marking the key handled keeps the dot out of the box. Focus then steps one box
                // right within the IP_S_ or IP_E_ row, and stays on the last box of a row.
                e.Handled = true;
                if (IP_S_0.IsFocused)
                {
                    IP_S_1.Focus();
                }
                else if (IP_S_1.IsFocused)
                {
                    IP_S_2.Focus();
                }
                else if (IP_S_2.IsFocused)
                {
                    IP_S_3.Focus();
                }
                if (IP_E_0.IsFocused)
                {
                    IP_E_1.Focus();
                }
                else if (IP_E_1.IsFocused)
                {
                    IP_E_2.Focus();
                }
                else if (IP_E_2.IsFocused)
                {
                    IP_E_3.Focus();
                }
                else
                {
                    return;
                }
            }
        }
    }
}
