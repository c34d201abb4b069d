/*
 * WPF view code-behind; construction only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    public partial class HomingLinearView
    {
        public HomingLinearView()
        {
            InitializeComponent();
        }
    }
}
