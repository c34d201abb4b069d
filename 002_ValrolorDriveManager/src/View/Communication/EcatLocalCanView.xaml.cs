/*
 * Code-behind for a WPF user control whose visual content is declared in its paired XAML markup.
 */
using System.Windows.Controls;

namespace Valrolor.DriveManager.View.Communication
{
    /// <summary>
    /// EcatLocalCanView.xaml 的交互逻辑
    /// </summary>
    public partial class EcatLocalCanView : UserControl
    {
        public EcatLocalCanView()
        {
            InitializeComponent();
        }
    }
}
