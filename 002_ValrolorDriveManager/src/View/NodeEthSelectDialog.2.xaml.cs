/*
 * Dialog with an Ethernet node tree and two groups of four IP boxes; the constructor exposes the
 * tree statically, and typing a period moves focus to the next box.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for NodeEthSelectDialog.xaml.
    /// </summary>
    public partial class NodeEthSelectDialog : Window
    {

        private static TreeView aaTreeView;


        public static TreeView AATreeView
        {
            get { return aaTreeView; }
        }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public NodeEthSelectDialog()
        {
            // initialize component.
            this.InitializeComponent();
            // Each new dialog overwrites this static field, so AATreeView returns the tree of the
            // most recently constructed instance.
            aaTreeView = this.EthernetNodesTreeView;
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void KeyDownCombination(object sender, KeyEventArgs e)
        {
            // For example, a period typed in IP_S_1 moves focus to IP_S_2, while in IP_S_3 it is
            // marked handled and focus stays.
            if ((e.Key == Key.OemPeriod) || (e.Key == Key.Decimal))
            {
                e.Handled = true;
                if (IP_S_0.IsFocused) IP_S_1.Focus();
                else if (IP_S_1.IsFocused) IP_S_2.Focus();
                else if (IP_S_2.IsFocused) IP_S_3.Focus();

                if (IP_E_0.IsFocused) IP_E_1.Focus();
                else if (IP_E_1.IsFocused) IP_E_2.Focus();
                else if (IP_E_2.IsFocused) IP_E_3.Focus();
            }
        }
    } // class
} // namespace
