/*
 * Control without logic of its own; constructing it only runs InitializeComponent to load its XAML
 * layout.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ElectroMagnetModeView.xaml
    /// </summary>
    public partial class ElectroMagnetModeView : UserControl
    {
        public ElectroMagnetModeView()
        {
            this.InitializeComponent();
        }
    }
}
