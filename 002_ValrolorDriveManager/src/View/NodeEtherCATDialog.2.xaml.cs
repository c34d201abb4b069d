/*
 * A dialog whose OK button returns true and which exposes its EtherCAT nodes tree view through a
 * static property, so other code can reach it without holding the window.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    public partial class NodeEtherCATDialog : Window
    {
        private static TreeView aaTreeView;
 

        public NodeEtherCATDialog()
        {
            InitializeComponent();
            // Each construction overwrites the static field, so AATreeView refers to the tree of
            // the most recently created dialog, even after that dialog closes.
            aaTreeView = EtherCATNodesTreeView;
        }

        public static TreeView AATreeView { get { return aaTreeView; } }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

    }
}
