/*
 * WPF user control code-behind; its constructor only builds the elements declared in the XAML
 * markup.
 */
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for ElectroMagnetModeView.xaml
    /// </summary>
    public partial class ElectroMagnetModeView : UserControl
    {
        public ElectroMagnetModeView()
        {
            InitializeComponent();
        }
    }
}
