/*
 * Code-behind of the jog page that the operation-mode view models show for FUNCTION_JOG (view model JogViewModel); it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View.FunctionGenerator
{
    public partial class JogView : UserControl
    {
        public JogView()
        {
            InitializeComponent();
        }
    }
}
