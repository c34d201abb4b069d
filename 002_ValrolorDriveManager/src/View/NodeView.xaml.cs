/*
 * Node page code-behind: the constructor only loads the XAML layout, and no DataContext or event
 * handlers are set here.
 */
using Valrolor.DriveManager.ViewModel;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for NodeView.xaml
    /// </summary>
    public partial class NodeView : UserControl
    {
        public NodeView()
        {
            InitializeComponent();
        }
    }
}
