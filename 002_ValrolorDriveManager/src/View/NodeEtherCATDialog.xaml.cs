/*
 * Dialog for choosing EtherCAT nodes. It exposes its tree view through a static property, so other
 * code can reach the tree without holding the dialog; OK closes it with DialogResult true.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for NodeEtherCATDialog.xaml
    /// </summary>
    public partial class NodeEtherCATDialog : Window
    {
        /// <summary>
        /// Stores a reference to the TreeView.
        /// </summary>
        private static TreeView aaTreeView;

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeEtherCATDialog"/> class.
        /// </summary>
        public NodeEtherCATDialog()
        {
            this.InitializeComponent();

            // Overwritten by each new instance, so AATreeView returns the tree view of the most
            // recently constructed dialog, and null before the first one.
            aaTreeView = EtherCATNodesTreeView;
        }

        /// <summary>
        /// Gets a reference to the TreeView.
        /// </summary>
        public static TreeView AATreeView
        {
            get
            {
                return aaTreeView;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
    }
}
