/*
 * Operation-mode control whose code-behind only loads its XAML; it holds no state, sets no
 * DataContext and handles no events.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for EmptyView.xaml
    /// </summary>
    public partial class EmptyView : UserControl
    {
        public EmptyView()
        {
            InitializeComponent();
        }
    }
}
