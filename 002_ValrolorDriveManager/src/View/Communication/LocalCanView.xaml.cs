/*
 * Code-behind for a WPF user control; its constructor loads the controls declared in the XAML.
 */
using System.Windows.Controls;

namespace Valrolor.DriveManager.View.Communication
{
    /// <summary>
    /// LocalCanView.xaml 的交互逻辑
    /// </summary>
    public partial class LocalCanView : UserControl
    {
        public LocalCanView()
        {
            InitializeComponent();
        }
    }
}
