/*
 * Code-behind of the node tree page: each new instance stores its tree view in a static field, so
 * other code reaches the most recently built tree through the static AATreeView property without
 * holding a reference to the control.
 */
using BootLoaderEtherCAT.View;
using Microsoft.Win32;
using Valrolor.IO;
using System.Windows;
using System.Windows.Controls;

namespace BootLoaderEtherCAT.View
{
    /// <summary>
    /// Interaction logic for step3.xaml
    /// </summary>
    public partial class step3 : UserControl
    {
        private static TreeView aaTreeView;
        public step3()
        {
            InitializeComponent();
            aaTreeView = EtherCATNodesTreeView;
        }
        public static TreeView AATreeView
        {
            get { return aaTreeView; }
        }
    }
}
