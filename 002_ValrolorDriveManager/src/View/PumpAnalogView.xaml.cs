/*
 * Parameterless control whose constructor only loads the XAML markup through InitializeComponent.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interakční logika pro pumpanalogview.xaml
    /// </summary>
    public partial class PumpAnalogView : UserControl
    {
        public PumpAnalogView()
        {
            InitializeComponent();
        }
    }
}
