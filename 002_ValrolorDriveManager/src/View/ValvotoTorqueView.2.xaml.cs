/*
 * WPF view code-behind; its constructor only loads the XAML-declared controls.
 */
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    public partial class ValvotoTorqueView
    {
        public ValvotoTorqueView()
        {
            InitializeComponent();
        }
    }
}
