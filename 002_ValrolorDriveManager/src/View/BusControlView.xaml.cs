/*
 * Bus-control operation-mode panel whose code-behind only builds its XAML visual tree, with no
 * state, DataContext or event handling of its own.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for BusControlView.xaml
    /// </summary>
    public partial class BusControlView : UserControl
    {
        public BusControlView()
        {
            InitializeComponent();
        }
    }
}
